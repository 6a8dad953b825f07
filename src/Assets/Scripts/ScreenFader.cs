using UnityEngine;
using UnityEngine.UI;

public class ScreenFader : MonoBehaviour
{
  public const float FADE_SPEED = 2f;
  public const float SLOW_FADE_SPEED = 0.75f;

  public Color fadeColor = new Color(0, 0, 0, 1f);

  private float opacity = 1f;
  private float targetOpacity = 1f;
  private float speed = FADE_SPEED;

  private Image image;
  private SpriteRenderer spriteRenderer;

  public void StartFadeIn()
  {
    StartFade(0f, FADE_SPEED);
  }

  public void StartFadeOut()
  {
    StartFade(1f, FADE_SPEED);
  }

  public void StartSlowFadeIn()
  {
    StartFade(0f, SLOW_FADE_SPEED);
  }

  public void StartSlowFadeOut()
  {
    StartFade(1f, SLOW_FADE_SPEED);
  }

  public void StartFadeOut(float depth)
  {
    StartFade(Mathf.Clamp01(depth), FADE_SPEED);
  }

  public void StartFadeIn(float depth)
  {
    opacity = Mathf.Min(opacity, Mathf.Clamp01(depth));
    StartFade(0f, FADE_SPEED);
  }

  public bool IsFaded()
  {
    return targetOpacity > 0f && opacity >= targetOpacity;
  }

  private void StartFade(float target, float fadeSpeed)
  {
    targetOpacity = target;
    speed = fadeSpeed;
  }

  private void Update()
  {
    opacity = Mathf.MoveTowards(opacity, targetOpacity, speed * Time.deltaTime);
    ApplyColor();
  }

  private void ApplyColor()
  {
    if (image == null)
    {
      image = GetComponent<Image>();
    }
    if (spriteRenderer == null)
    {
      spriteRenderer = GetComponent<SpriteRenderer>();
    }

    Color color = fadeColor;
    color.a = fadeColor.a * opacity;
    if (image != null)
    {
      image.color = color;
    }
    if (spriteRenderer != null)
    {
      spriteRenderer.color = color;
    }
  }
}
