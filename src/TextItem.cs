/*
 * Shows one Text entry and sizes this item to the text's preferred height. Over ShowTime it fades
 * the text in while sliding a two-key alpha edge across the Gradient effect on the same object,
 * revealing the text from left to right. It switches the effect off once the edge has passed the
 * end.
 */
using System;
using UnityEngine;

using UnityEngine.UI;

public class TextItem : BaseItem
{
	private Text text;
	private Gradient g;

	protected override void OnInitialize ()
	{
		text = GetComponent<Text> ();
		text.text = BlockItem.Text;
		g = GetComponent<Gradient> ();
	}

	protected override void OnUpdateGui ()
	{
		text.rectTransform.sizeDelta = new Vector2 (text.rectTransform.sizeDelta.x, text.preferredHeight);
		rectTransform.sizeDelta = text.rectTransform.sizeDelta;
	}

	protected override void OnBeginAnimation ()
	{
		g.isEnabled = true;
	}

	protected override void OnUpdate ()
	{
		if (g != null && g.isEnabled) {
			// The gradient's range is reset every frame to start at the text's left edge in world
			// x and span its preferred width.
			g.left = transform.position.x - text.rectTransform.rect.width * 0.5f;
			g.right = g.left + text.preferredWidth;

			// 不透明度
			float ticks;
			ticks = (float)(Span.TotalSeconds / BlockItem.ShowTime.TotalSeconds);

			if (ticks > 1) {
				ticks = 1;
			}
			text.color = new Color (text.color.r, text.color.g, text.color.b, ticks);

			// 透過領域の産出
			var width = 0.048828125f;
			// value runs from 0 to 1 + width, so the opaque key sweeps from -width to 1. At ticks
			// 1, value is 1.048828125 and the first key sits at 1, which switches the effect off.
			var value = Utils.Serp2 (ticks) * (width + 1);

			g.gradient.alphaKeys 
				= new GradientAlphaKey[] {
				new GradientAlphaKey (1.0f, value - width),
				new GradientAlphaKey (0.0f, value)
			};

			if (g.gradient.alphaKeys [0].time >= 1) {
				g.isEnabled = false;
			}
		}
	}
}
