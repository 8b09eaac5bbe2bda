/*
 * Holds one score row's references for other code to fill: score, its text, avatar and slider.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
  public class ScoreScreenElement : MonoBehaviour
  {
    [HideInInspector]
    public RectTransform RectTransform;

    public int Score;

    public Text ScoreText;

    public Image AvatarImage;

    public RectTransform Slider;

    public Image SliderInner;
  }
}
