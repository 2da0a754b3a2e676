/*
 * A tutorial card that scales in vertically on Show and, on Hide, scales out and then deactivates
 * itself, either at once or after a countdown. Update runs that countdown through hideTimeout,
 * where -60 means no hide is pending. The setters find child objects by name (Progress, Title,
 * Description, Picture, Button). SetText, SetImage and ToggleButton each recompute the card height
 * from the description text and whichever of the picture and button are active.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Tweens;

namespace BradaLix.UI
{
	public sealed class TutorialStep : MonoBehaviour 
	{
    RectTransform rectTransform { get { return transform as RectTransform; } }

    /// <summary>
    /// Set to true as soon as any hide is requested, including a delayed one, so callers can tell a
    /// hide is already pending and not schedule it again.
    /// </summary>
    public bool isHidden;
    UnityAction hideListener;
    /// <summary>
    /// Seconds left before a delayed hide; -60 is the "nothing pending" value that Update checks
    /// for.
    /// </summary>
    float hideTimeout = -60f;
    
    public void Show()
    {
      // Scale in
      transform.localScale = new Vector3(1f, 0f, 1f);
      // Always 0 here because of the line above, so the tween grows the card from flat to full
      // height over 0.2 seconds.
      float initialScale = transform.localScale.y;

      TweenManager.AddTween(gameObject, "scale", true, false, 0.2f, TweenEasing.EaseInCubic, delegate(float delta, float spent)
      {
        float value = Mathf.Lerp(initialScale, 1f, delta);
        transform.localScale = new Vector3(1f, value, 1f);
      }, null);

      gameObject.SetActive(true);
      // Cancels any delayed hide scheduled earlier, so showing again keeps the card visible.
      hideTimeout = -60f;
      isHidden = false;
    }

    public void Hide(UnityAction onHide = null)
    {	
      // Scale away
      var initialScale = transform.localScale.y;

      // Starts from the current y scale, so hiding in the middle of Show shrinks from wherever it
      // reached. On completion onHide runs first, then the object is deactivated.
      TweenManager.AddTween(gameObject, "scale", true, false, 0.2f, TweenEasing.EaseInCubic, delegate(float delta, float spent)
      {
        float value = Mathf.Lerp(initialScale, 0f, delta);
        transform.localScale = new Vector3(1f, value, 1f);
      },
      delegate
      {
        if (onHide != null) onHide();
        gameObject.SetActive(false);
      });
      
			// Stops the timer so Update will not call Hide a second time.
			hideTimeout = -60f;
			isHidden = true;
    }

    public void Hide(float delay, UnityAction onHide = null)
    {
      // A zero or negative delay skips the timer and hides at once.
      if (delay <= 0)
      {
        Hide(onHide);
        return;
      }

      // Set the timer
      hideTimeout = delay;  
      // Kept for Update to pass to Hide when the timer runs out.
      hideListener = onHide;
      // Marked hidden right away, even though the card stays on screen until the timer expires.
      isHidden = true;
    }

    // Customizations ---------
    public void SetColor(Color value)
    {
      // Expects children Progress/Disc (Image) and Progress/Line (RawImage); the line gets the
      // same color at 0.45 alpha.
      Transform progress = transform.Find("Progress");

      // Set index to new color
      (progress.Find("Disc").GetComponent<Image>()).color = value;

      // Set line opaque color
      value.a = 0.45f;
      (progress.Find("Line").GetComponent<RawImage>()).color = value;
    }

    /// <summary>
    /// Concatenating with string.Empty turns the int into text; callers pass a 1-based number.
    /// </summary>
    public void SetStepNumber(int index)
    {
      (transform.Find("Progress/Index")).GetComponent<Text>().text = index + string.Empty;
    }

    public void SetText(string title, string description)
    {
      (transform.Find("Title")).GetComponent<Text>().text = title;
      (transform.Find("Description")).GetComponent<Text>().text = description;
      // The height depends on the description's preferred height, so it is recomputed after the
      // text changes.
      CalculateHeight();
    }

    public void SetImage(Sprite value)
    {
      var pic = transform.Find("Picture") as RectTransform;
      // A null sprite hides Picture, which drops the 106 units it would add in CalculateHeight.
      pic.gameObject.SetActive(value != null);

      var image = pic.GetComponent<Image>();
      image.sprite = value;

      CalculateHeight();
    }

    public void SetButtonLabel(string value)
    {
      var button = transform.Find("Button") as RectTransform;
      
      var label = button.Find("Label").GetComponent<Text>();
      // Shown in upper case; a null value throws here.
      label.text = value.ToUpper();
    }

    public void ToggleButton(bool active)
    {
      // Show button and resize
      (transform.Find("Button")).gameObject.SetActive(active);

      // Calculate new height
      CalculateHeight();
    }

    public void AddButtonListener(UnityAction action, bool reset = false)
    {
      var button = (transform.Find("Button")).GetComponent<Button>();
      // Without reset, listeners accumulate, so one click runs every action added so far.
      if (reset) button.onClick.RemoveAllListeners();
      button.onClick.AddListener(delegate { action(); });
    }

    // Component events -------
		void Update() 
		{ 
			// Example: Hide(4f) sets 4; after about 4 seconds of frame deltas it drops below 0,
			// and Hide(hideListener) sets it back to -60, which stops the countdown.
			if (hideTimeout > -60f)
			{
        hideTimeout -= Time.deltaTime;
        if (hideTimeout < 0)
        {
          Hide(hideListener);
          // Cleared so a later timer cannot reuse an old callback.
          hideListener = null;
        }
			}
		}

    // Utilities --------------
    void CalculateHeight()
    {
      // Sum top and bottom padding, text height, image height and button height
      const float topPadding = 32f;
      const float middlePadding = 16f;
      const float bottomPadding = 28f;
      // Base height is the description height plus 76. For example, a description of 60 gives 136.
      float height = (transform.Find("Description")).GetComponent<Text>().preferredHeight + topPadding + middlePadding + bottomPadding; 

      // Add picture height if visible
      const float imageHeight = 90f;
      // A visible picture adds 106, so 136 becomes 242.
      if ((transform.Find("Picture")).gameObject.activeSelf) height += imageHeight + middlePadding;

      // Add button height if visible
      const float buttonHeight = 24;
      // A visible button adds 52, so 242 becomes 294. The title's own height is not measured.
      if ((transform.Find("Button")).gameObject.activeSelf) height += buttonHeight + bottomPadding;

      // Resize this rect transform
      rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }
	}
}
