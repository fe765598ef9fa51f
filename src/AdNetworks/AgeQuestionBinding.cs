/*
 * Holds references to the popup's text fields, buttons, dropdown parts, gender toggles and show
 * tween, assigned on the prefab. AgeQuestionAdNet clones this component and wires these references
 * into the questionnaire.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
namespace com.beltelor.LORVARELGame.AdNetworks
{
  public class AgeQuestionBinding : MonoBehaviour
  {
    public Text questionText;
    public Button submit;
    public DOTweenAnimation animation;

    public RectTransform dropDown;
    public RectTransform selectionTransform;
    public Text selectionText;
    public RectTransform template;
    public RectTransform content;
    public Button itemTemplate;
    public Text itemTemplateText;
    public Text disclaimerText;
    public GameObject radioButtons;

    public Toggle boyToggle;
    public Toggle girlToggle;
  }
}
