/*
 * Describes ad networks as factories that turn the game config and analytics client into
 * interstitial load and show functions. A Factory runs init and maps its result through
 * interstitial, but only when the future init returns already holds a value. A caller checks
 * platforms before calling create, as Init does.
 */
using System;
using System.Collections.Immutable;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>Its name prefixes the network's debug console commands.</summary>
  public enum AdNetwork { AgeQuestion }

  public class InterstitialFns {
    public readonly AdNetwork network;
    public readonly Action load;
    /// <summary>Gives whether the interstitial was shown.</summary>
    public readonly Fn<Future<bool>> show;

    public InterstitialFns(AdNetwork network, Action load, Fn<Future<bool>> show) {
      this.network = network;
      this.load = load;
      this.show = show;
    }
  }

  public class AdNetworkProviderHelpers {
    /// <summary>
    /// Gives subclasses an already-completed future, for a network whose init data is known at
    /// once.
    /// </summary>
    protected static Future<A> createData<A>(A data) => Future.successful(data);
  }

  public static class AdNetworkProvider {
    public class FactoryInitData {
      public readonly GameConfig cfg;
      public readonly IGAClient analytics;

      public FactoryInitData(GameConfig cfg, IGAClient analytics) {
        this.cfg = cfg;
        this.analytics = analytics;
      }
    }

    public interface IFactory {
      AdNetwork network { get; }
      ImmutableHashSet<RuntimePlatform> platforms { get; }
      Option<InterstitialFns> create(FactoryInitData initData);
    }

    public class Factory<A> : IFactory {
      /// <summary>
      /// Runs again on each create call, so no init data is shared between calls.
      /// </summary>
      readonly Fn<FactoryInitData, Future<A>> init;
      readonly Fn<A, InterstitialFns> interstitial;

      public AdNetwork network { get; }
      public ImmutableHashSet<RuntimePlatform> platforms { get; }

      /// <summary>The unused slots stand for ad kinds that this network does not offer.</summary>
      public Factory(
        AdNetwork network, ImmutableHashSet<RuntimePlatform> platforms, Fn<FactoryInitData, Future<A>> init,
        object unused1, Fn<A, InterstitialFns> interstitial, object unused2, object unused3
      ) {
        this.network = network;
        this.platforms = platforms;
        this.init = init;
        this.interstitial = interstitial;
      }

      /// <summary>
      /// Does not wait: an init future holding None gives None, and one holding Some(data) gives
      /// Some(interstitial(data)).
      /// </summary>
      public Option<InterstitialFns> create(FactoryInitData initData) => init(initData).value.map(interstitial);
    }
  }
}
