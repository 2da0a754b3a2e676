/*
 * Drives a loading overlay whose bar eases toward completed divided by milestones. Opening pauses
 * the equipped machine, and hiding resumes it and resets the environment's level queue. Loading
 * finishes when the smoothed bar passes 0.99, after 20 seconds open, or after seven icon clicks.
 * LoadComplete fires the splash callback only on the first load.
 */
using UnityEngine;
using Tweens;

namespace BradaLix.UI {
	public sealed class PrettyLoader : MonoBehaviour {

		[HideInInspector]
		public bool isSplash = true;

		[SerializeField]
		private RectTransform iconTransform;

		[SerializeField]
		private Progress progress;

		private float completed;
		private int milestones = 3;
		private int clicksToHide;
		private float timeout;
		private float progressVelocity;

		public bool isOpened {
			get { return gameObject.activeSelf; }
		}

		public bool isLoading {
			get { return milestones > 0; }
		}

		public void Open() {
			Machine.equipped.PauseForUI();
			gameObject.SetActive(true);
			timeout = 0f;
		}

		public void Hide() {
			gameObject.SetActive(false);
			Machine.equipped.ResumeFromUI();
			Environment.equipped.ResetLevelsQueue();
			clicksToHide = 0;
		}

		public void OnIconClick() {
			// Seven clicks on the icon force completion; Hide resets the counter.
			if (++clicksToHide >= 7)
				LoadComplete();
		}

		/// <summary>
		/// length is the number of milestones to reach; IncreaseProgress adds completed units
		/// toward it.
		/// </summary>
		public void Reset(bool open, int length) {
			if (open)
				Open();
			SetFillProgress(0f);
			milestones = length;
			completed = 0f;
		}

		public void SetSize(float width, float height) {
			// Invert from grid platform.
			float ratio = width / height;
			// Above this ratio the height is derived from the width. Width 1000 and height 1200
			// give a ratio of 0.83, so the height becomes 1500 and the icon size becomes 1500 *
			// 1024 / 2436, about 630.
			if (ratio > 0.6666667f) {
				height = width * 2436f / 1624f;
			}

			var progressTransform = progress.transform as RectTransform;

			// Conversion with factor 1024 / 2436.
			float iconSize = height * 1024 / 2436;
			float iconY = height * 52 / 2436;
			float loaderY = height * 688 / 2436;

			// Layout update.
			iconTransform.anchoredPosition = Vector2.up * iconY;
			iconTransform.sizeDelta = Vector2.one * iconSize;
			progressTransform.anchoredPosition = Vector2.down * loaderY;
		}

		public void IncreaseProgress(float value) {
			completed += value;
		}

		private void Update() {
			timeout += Time.deltaTime;
			// Open resets timeout to zero, so this counts time since the loader was last opened.
			if (timeout > 20f) {
				// Seems like there is no need for a long timeout, multiple
				// concurrent attempts could finnish before the first does.
				LoadComplete();
				return;
			}

			// SmoothDamp eases the bar toward the target over about 0.1 seconds instead of jumping
			// to it.
			float progressTarget = completed / milestones;
			float progressSmooth = Mathf.SmoothDamp(progress.fill, progressTarget,
				ref progressVelocity, 0.1f);
			if (progressSmooth > 0.99) {
				LoadComplete();
				return;
			}
			SetFillProgress(progressSmooth);
		}

		private void LoadComplete() {
			if (isSplash) {
				UserInterface.instance.OnSplashLoad();
				isSplash = false;
			}
			// Setting milestones to zero makes isLoading false once loading completes.
			Reset(false, 0);
			Hide();
		}

		private void SetFillProgress(float value) {
			progress.SetFill(value, false);
		}

	}
}
