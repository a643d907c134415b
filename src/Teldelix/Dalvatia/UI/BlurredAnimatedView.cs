/*
 * Captures the screen, shrinks and blurs the capture, and fades this view in over it as a sprite
 * on the blur image. It fades the view out again on close. Opening runs OnAnimateIn, then the
 * ScreenShotView coroutine, then BeginBlurIn, then CompleteFadeIn. Closing runs OnAnimateOut, then
 * BeginBlurOut, then CompleteFadeOut, which drops the sprite and destroys the captured texture.
 * Without a blur image, each direction completes at once.
 */
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI
{
	/// <summary>Describes an animated view, that is blurred when open, and unblurred when closed.</summary>
	[RequireComponent(typeof(CanvasGroup))]
	public class BlurredAnimatedView : AnimatedView
	{
		#region Fields

		/// <summary>
		/// OnViewAwake fetches or adds this group, so it must run before any animation method reads
		/// it.
		/// </summary>
		protected CanvasGroup _canvasGroup;

		[SerializeField]
		protected Image _blurImage;

		/// <summary>
		/// Kept after opening so that CompleteFadeOut can destroy it.
		/// </summary>
		private Texture2D _texture;

		protected float _fadeInTime = 0.25f;
		protected float _fadeOutTime = 0.35f;
		#endregion

		#region View implementation

		protected override void OnViewAwake()
		{
			_canvasGroup = GetComponent<CanvasGroup>();

			if (_canvasGroup == null)
				_canvasGroup = gameObject.AddComponent<CanvasGroup>();

			base.OnViewAwake();
		}

		protected override void OnEnableInput(bool enable)
		{
			
		}

		protected override void OnAnimateIn()
		{
			GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.ScreenChange_APPEAR, GameDefines.Audio.Channels.SfxChannel);
			base.OnAnimateIn();

			if (_blurImage != null)
			{
				StartCoroutine(ScreenShotView());
			}
			else
			{
				base.OnAnimateInCompleted();
			}
		}

		private IEnumerator ScreenShotView()
		{
			// Hiding the view first keeps it out of the capture, and waiting for the end of the
			// frame lets ReadPixels read the finished frame.
			_canvasGroup.alpha = 0;
			yield return new WaitForEndOfFrame();

			if (_blurImage != null)
			{
				int w = Screen.width;
				int h = Screen.height;
				int scaleHeight = 75;

				// On a 1920x1080 screen the ratio is about 1.78, so Point gets a width of
				// (int)133.3 = 133 and a height of 75.
				float ratio = (float)w / h;

				_texture = new Texture2D(w, h, TextureFormat.RGB24, false);
                _texture.ReadPixels(new Rect(0, 0, w, h), 0, 0);
                _texture.Apply();

				TextureScale texScaler = new TextureScale();
				texScaler.Point(_texture, (int)(ratio * scaleHeight), scaleHeight);

				SetBlurImage(ImageBlur.Blur(_texture, 2, 0.7f));
				
				yield return new WaitForEndOfFrame();
			}
			
			BeginBlurIn();
		}

		protected virtual void BeginBlurIn()
		{
			if (_blurImage != null)
			{
				_canvasGroup.alpha = 1;

				LeanTween.cancel(_blurImage.gameObject);
				// Cancelling stops an earlier tween on the image from also changing the alpha;
				// SetBlurAlpha then moves both the image and the group from 0 to 1.
				LeanTween.value(_blurImage.gameObject, (v) => { SetBlurAlpha(v); }, 0, 1, _fadeInTime).setEase(LeanTweenType.easeOutSine).setOnComplete(CompleteFadeIn);
			}
			else
			{
				CompleteFadeIn();
			}
		}

		public void SetBlurImage(Texture2D tex)
		{
			if (_blurImage != null)
			{
				_blurImage.sprite = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height), Vector2.zero);
				// The sprite starts fully transparent so the fade-in begins from nothing.
				_blurImage.color = new Color(1, 1, 1, 0);
			}
		}

		protected void CompleteFadeIn()
		{
			if (_canvasGroup != null)
			{
				_canvasGroup.alpha = 1;
			}
			base.OnAnimateInCompleted();
		}

		protected override void OnAnimateOut()
		{
			GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.ScreenChange_DISAPPEAR, GameDefines.Audio.Channels.SfxChannel);
			// As in OnAnimateIn, the base starts first: without a blur image the fade-out completes
			// at once, and that completion has to come after the start.
			base.OnAnimateOut();

			if (_canvasGroup != null)
			{
				_canvasGroup.alpha = 0;
				BeginBlurOut();
			}
		}

		protected virtual void BeginBlurOut()
		{
			if (_blurImage != null)
			{
				_canvasGroup.alpha = 1;

				LeanTween.cancel(_blurImage.gameObject);
				LeanTween.value(_blurImage.gameObject, (v) => { SetBlurAlpha(v); }, 1, 0, _fadeOutTime).setEase(LeanTweenType.easeOutSine).setOnComplete(() => { CompleteFadeOut(); });
			}
			else
			{
				CompleteFadeOut();
			}
		}

		protected void CompleteFadeOut()
		{
			if (_blurImage != null)
			{
				// The sprite is cleared before its texture is destroyed.
				_blurImage.sprite = null;
			}

			if (_texture != null)
			{
				DestroyImmediate(_texture);
				_texture = null;
			}
			base.OnAnimateOutCompleted();
		}

		private void SetBlurAlpha(float alpha)
		{
			_blurImage.color = new Color(1, 1, 1, alpha);
			// The image and the whole view share one alpha while tweening.
			_canvasGroup.alpha = alpha;
		}
		#endregion
	}

	public static class CanvasNames
	{
		public static readonly string CAST_CANVAS = "CastCanvas";
		public static readonly string UI_CANVAS = "UICanvas";
	}
}
