/*
 * Drives one cover tile. Set stores the item data and a click callback, and it builds cover
 * sprites from the texture. Focus and selection calls tint the tile's graphics between two colors.
 * Click hands the stored data to the callback before raising the click event. Selecting turns off
 * the hover checker on the same object, and deselecting turns it back on.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

	public class VHSCoverUI : MonoBehaviour 
	{
		[SerializeField] private Image back;
		[SerializeField] private Image front;
		[SerializeField] private Image image;
		[SerializeField] private Text text;
		[SerializeField] private Color colorBefore;
		[SerializeField] private Color colorAfter;
		[SerializeField] private DOTweenAnimation _animation;
		[SerializeField] private UnityEvent onSelect;
		[SerializeField] private UnityEvent onDeselect;
		[SerializeField] private UnityEvent onClick;
		[SerializeField] private UnityEvent onShow;

		private Action<VHS_Info> onClickInfo;
		private VHS_Info cachedInfo;

		public void Set(VHS_Info info, Action<VHS_Info> onClickInfo, float delay = 0f)
		{
			this.onClickInfo = onClickInfo;
			cachedInfo = info;
			// Sets how long this tile's tween waits before starting.
			_animation.delay = delay;

			// With no info or no cover texture, the sprites keep what they showed before, but the
			// callback and cached info are still replaced.
			if (info != null && info.coverTexture != null)
			{
				if (image != null)
				{
					// The rect covers the whole texture with a centred pivot at 10 pixels per
					// unit, and image and front each get their own new sprite.
					image.sprite = Sprite.Create(info.coverTexture, new Rect(0, 0, info.coverTexture.width, info.coverTexture.height), new Vector2(0.5f, 0.5f), 10f);
				}

				if (front != null)
				{
					front.sprite = Sprite.Create(info.coverTexture, new Rect(0, 0, info.coverTexture.width, info.coverTexture.height), new Vector2(0.5f, 0.5f), 10f);
				}
			}
		}
		
		public void OnFocus()
		{
			if (image != null) image.color = colorAfter;
			if (back != null) back.color = colorAfter;
			if (text != null) text.color = colorAfter;
			if (front != null) front.color = colorAfter;
		}

		public void OnUnfocus()
		{
			if (image != null) image.color = colorBefore;
			if (back != null) back.color = colorBefore;
			if (text != null) text.color = colorBefore;
			if (front != null) front.color = colorBefore;
		}

		public void OnAnim()
		{
			onShow?.Invoke();
		}
		
		public void OnSelect()
		{
			// Pairs with the re-enable in OnDeselect, and a missing component is skipped.
			var mouseOver = GetComponent<CheckMouseOver>();
			if (mouseOver != null)
			{
				mouseOver.enabled = false;
			}
			
			if (image != null) image.color = colorAfter;
			if (back != null) back.color = colorAfter;
			if (text != null) text.color = colorAfter;
			if (front != null) front.color = colorAfter;
			onSelect?.Invoke();
		}

		public void OnDeselect()
		{
			var mouseOver = GetComponent<CheckMouseOver>();
			if (mouseOver != null)
			{
				mouseOver.enabled = true;
			}
			onDeselect?.Invoke();
		}

		public VHS_Info GetInfo()
		{
			return cachedInfo;
		}

		public void Click()
		{
			onClickInfo?.Invoke(cachedInfo);
			onClick?.Invoke();
		}
	}
