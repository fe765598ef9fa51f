/*
 * Builds the text of Android Gradle build files: a settings line that includes the main and
 * library projects, a build script for each library project, and one for the main application
 * project. The small readonly structs carry the values that vary between builds. Each template
 * puts the shared buildscript block first, then the lint-disabling snippet, then its own body. All
 * methods only build strings and keep no state, so they can be called in any order;
 * asLibraryDependency produces lines that fit the dependency lists the structs carry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Filesystem;
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.BuildTools.Gradle {
  static class GradleTemplates {
    /// <summary>
    /// Inputs for libTemplate: the jar path is written as a compile dependency in Unix form, and
    /// each dependency string is inserted verbatim into the library's dependencies block.
    /// </summary>
    internal struct LibTemplateData {
      public readonly PathStr unityClassesJarPath;
      public readonly ImmutableList<string> dependencies;

      public LibTemplateData(PathStr unityClassesJarPath, ImmutableList<string> dependencies) {
        this.unityClassesJarPath = unityClassesJarPath;
        this.dependencies = dependencies;
      }
    }

    /// <summary>
    /// Extra classpath entries for the buildscript block; an empty list leaves only the fixed
    /// Android plugin entry.
    /// </summary>
    internal struct BuildScriptData {
      public readonly ImmutableList<string> dependencies;

      public BuildScriptData(ImmutableList<string> dependencies) {
        this.dependencies = dependencies;
      }
    }

    /// <summary>
    /// Inputs for mainTemplate; minSdkVersion must be at least 14, or mainTemplate throws before
    /// producing any text.
    /// </summary>
    internal struct MainTemplateData {
      public readonly int minSdkVersion;
      public readonly int versionCode;
      public readonly BuildScriptData buildScript;
      public readonly string bundleIdentifier;
      /// <summary>
      /// Raw text appended after everything else in the generated script, so callers can add their
      /// own Gradle code at the end.
      /// </summary>
      public readonly string endOfFile;
      public readonly ImmutableList<string> dependencies;

      public MainTemplateData(
        int minSdkVersion,
        int versionCode,
        BuildScriptData buildScript,
        string bundleIdentifier,
        ImmutableList<string> dependencies,
        string endOfFile
      ) {
        this.minSdkVersion = minSdkVersion;
        this.versionCode = versionCode;
        this.buildScript = buildScript;
        this.bundleIdentifier = bundleIdentifier;
        this.dependencies = dependencies;
        this.endOfFile = endOfFile;
      }
    }

    /// <summary>
    /// Prepended to both library and main scripts so that every task whose name starts with lint is
    /// disabled in each project.
    /// </summary>
    public const string noLint = @"
// Having a lint with unity projects is pointless...
tasks.whenTaskAdded { task ->
    if (task.name.startsWith('lint')) {
        task.enabled = false
    }
}
";

    public const string projectGradleProperties = @"
android.useDeprecatedNdk=true
";

    /// <summary>
    /// For example, "foo" becomes compile project(':foo'), the Gradle form that refers to a sibling
    /// project listed in the settings file.
    /// </summary>
    public static string asLibraryDependency(this string libraryName) => $"compile project(':{libraryName}')";

    public static string settingsGradleTemplate(string mainProjectName, IEnumerable<string> projectLibraries)
    {
      // Yield puts the main project ahead of the libraries, which keep their given order; each
      // name gets a colon prefix and single quotes.
      var projects =
        mainProjectName.Yield().Concat(projectLibraries).Select(s => $"':{s}'").ToArray();
      // For main "app" and libraries "a" and "b", the result is include ':app', ':a', ':b'.
      var projectsString = string.Join(", ", projects);
      return $"include {projectsString}";
    }

    /// <summary>
    /// Doubled braces in these verbatim interpolated strings produce literal Gradle braces; single
    /// braces are C# holes.
    /// </summary>
    public static string buildscript(BuildScriptData d) => $@"
buildscript {{
    repositories {{
        jcenter()
    }}

    dependencies {{
        classpath 'com.android.tools.build:gradle:1.3.1'

        {d.dependencies.mkString("\n        ")}
    }}
}}
";

    /// <summary>
    /// Library projects get a buildscript block with no extra classpath entries and use the library
    /// plugin rather than the application plugin.
    /// </summary>
    public static string libTemplate(LibTemplateData d) =>
      buildscript(new BuildScriptData(ImmutableList<string>.Empty)) + noLint + $@"

apply plugin: 'com.android.library'

dependencies {{
    compile files('{d.unityClassesJarPath.unixString}')
    compile fileTree(dir: 'libs', include: ['*.jar'])

    {d.dependencies.mkString("\n    ")}
}}

android {{
    compileSdkVersion 23
    buildToolsVersion '23.0.2'

    defaultConfig {{
      minSdkVersion 14
      multiDexEnabled true
    }}

    sourceSets {{
      main {{
        manifest.srcFile 'AndroidManifest.xml'
        java.srcDirs = ['src']
        resources.srcDirs = ['src']
        aidl.srcDirs = ['src']
        renderscript.srcDirs = ['src']
        res.srcDirs = ['res']
        assets.srcDirs = ['assets']

        jni.srcDirs = []
        jniLibs.srcDir 'libs'
      }}
    }}

    lintOptions {{
        abortOnError false
    }}
}}";

    public static string mainTemplate(MainTemplateData d) {
      // A value of 13 throws here, while 14 passes; the value only becomes the prod flavor's
      // minSdkVersion, since dev uses 21.
      if (d.minSdkVersion < 14) throw new Exception($"Gradle projects need Android SDK version of at least 14, but {d.minSdkVersion} was given!");
      // Doubled quotes around the bundle identifier emit literal double quotes into the Gradle
      // file.
      return buildscript(d.buildScript) + noLint + $@"

apply plugin: 'com.android.application'

dependencies {{
  compile fileTree(dir: 'libs', include: ['*.jar'])
  compile 'com.android.support:multidex:1.0.1'

  {d.dependencies.mkString("\n  ")}
}}

android {{
  compileSdkVersion 23 // Because we need isGame and other things
  buildToolsVersion '23.0.2'
  flavorDimensions 'abi', 'ver'

  defaultConfig {{
    versionCode {d.versionCode}
    multiDexEnabled true
  }}
  
  // https://code.google.com/p/analytics-issues/issues/detail?id=784
  defaultConfig.applicationId = ""{d.bundleIdentifier}""

  productFlavors {{
    // Ensures architecture specific APKs have a higher version code
    // (otherwise an x86 build would end up using the arm build, which x86 devices can run)
    fat {{
      dimension 'abi'
      ndk {{
        abiFilters 'x86', 'armeabi-v7a'
        versionCode = 0;
      }}
    }}
    arm {{
      dimension 'abi'
      ndk {{
        abiFilter 'armeabi-v7a'
        versionCode = 3;
      }}
    }}
    x86 {{
      dimension 'abi'
      ndk {{
        abiFilter 'x86'
        versionCode = 6;
      }}
    }}

    // Define separate dev and prod product flavors.
    dev {{
      dimension 'ver'
      // dev utilizes minSDKVersion = 21 to allow the Android gradle plugin
      // to pre-dex each module and produce an APK that can be tested on
      // Android Lollipop without time consuming dex merging processes.
      minSdkVersion 21
    }}
    prod {{
      dimension 'ver'
      // The actual minSdkVersion for the application.
      minSdkVersion {d.minSdkVersion}
    }}
  }}

  signingConfigs {{
    release {{
      try {{
        storeFile file(RELEASE_STORE_FILE)
        storePassword RELEASE_STORE_PASSWORD
        keyAlias RELEASE_KEY_ALIAS
        keyPassword RELEASE_KEY_PASSWORD
      }}
      catch (MissingPropertyException e) {{
        println('Signing information missing!')
        println('Make sure the following properties are set in your ~/.gradle/gradle.properties')
        println('')
        println('RELEASE_STORE_FILE=c:/work/beltelor.keystore')
        println('RELEASE_STORE_PASSWORD=some_password')
        println('RELEASE_KEY_ALIAS=production')
        println('RELEASE_KEY_PASSWORD=some_password')
        println('')
        println('Quitting.')
        System.exit(1)
      }}
    }}
  }}

  buildTypes {{
    release {{
      signingConfig signingConfigs.release
    }}
  }}

  sourceSets {{
    main {{
      manifest.srcFile 'AndroidManifest.xml'
      java.srcDirs = ['src']
      resources.srcDirs = ['src']
      aidl.srcDirs = ['src']
      renderscript.srcDirs = ['src']
      res.srcDirs = ['res']
      assets.srcDirs = ['assets']
  
      jni.srcDirs = []
      jniLibs.srcDir 'libs'
    }}
  }}

  lintOptions {{
    abortOnError false
  }}

  dexOptions {{
    javaMaxHeapSize '4g'
  }}
}}

android.applicationVariants.all {{ variant ->
  // Ugly hard coded flavorDimensions position
  // If you have more than one flavorDimension, make sure to target the position for 'abi'
  def abiVersion = variant.productFlavors.get(0).versionCode

  variant.mergedFlavor.versionCode = abiVersion * 1000 + android.defaultConfig.versionCode
}}

{d.endOfFile}";
    }
  }
}
