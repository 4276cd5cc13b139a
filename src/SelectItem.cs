/*
 * UI item for a two-way choice. When its animation begins it collects the Gradient effects beneath
 * it. It then fades their graphics in while widening an opaque band outward from the centre. A
 * click reports the chosen block to Game.Instance.Select, disables both buttons, and starts a
 * one-second fade that swaps the buttons for the answer text and separator. Select1 and Select2
 * restore a choice without reporting it. While the game is at its end, the unchosen button is
 * re-enabled so the choice can be changed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

/// <summary>
/// 選択肢表示のためのアクション状態
/// </summary>
public class SelectItem : BaseItem
{
	/// <summary>
	/// DateTime.MinValue makes the elapsed time huge, so a restored choice shows its fade already
	/// finished.
	/// </summary>
	DateTime selectedTime = DateTime.MinValue;

	// カーソル位置
	int selected;

	// グラデーションによる表示状態
	bool isGradient = false;

	/// <summary>
	/// Parallel lists filled by FindComponents; the same index refers to the same transform.
	/// </summary>
	List<Gradient> gradients = new List<Gradient>();
	List<Graphic> graphics = new List<Graphic>();

	Button selectButton1;
	Button selectButton2;

	CanvasGroup selectCanvas1;
	CanvasGroup selectCanvas2;

	RectTransform selectTransform1;
	RectTransform selectTransform2;

	Text text1;
	Text text2;

	CanvasGroup answer;
	CanvasGroup separator;

	Text answerText;

	RectTransform img1;
	RectTransform img2;
	RectTransform img3;
	RectTransform img4;

	/// <summary>
	/// Start alpha of the other button's fade. It becomes 0.5 after the end state, so later fades
	/// start from half opacity.
	/// </summary>
	float selectAlphaDelta = 1;
	/// <summary>
	/// Lower bound for the separator's alpha. It becomes 1 after the end state, so the separator
	/// stays visible.
	/// </summary>
	float separatorAlphaDelta;

	/// <summary>
	/// 表示コンポーネントを再帰的に探す。
	/// </summary>
	private void FindComponents (Transform transform)
	{
		// Walks the whole subtree depth-first, including the root, adding to the lists without
		// clearing them.
		Gradient gradient = transform.GetComponent<Gradient> ();
		Graphic graphic = transform.GetComponent<Graphic> ();
		if (gradient != null && graphics != null) {
			gradients.Add (gradient);
			graphics.Add (graphic);
		}
		for (int i = 0; i < transform.childCount; i++) {
			FindComponents (transform.GetChild (i));
		}
	}

	/// <summary>
	/// Needs children named Select1, Select2, Answer, Separator, img1 and img2, plus img3 and img4
	/// under Separator. Each lookup feeds straight into GetComponent.
	/// </summary>
	protected override void OnInitialize ()
	{
		// 各コンポーネントを初期化する。
		Transform transform1 = transform.Find ("Select1");
		Transform transform2 = transform.Find ("Select2");
		selectButton1 = transform1.GetComponent<Button> ();
		selectButton2 = transform2.GetComponent<Button> ();


		selectCanvas1 = transform1.GetComponent<CanvasGroup> ();
		selectCanvas2 = transform2.GetComponent<CanvasGroup> ();

		selectTransform1 = transform1.GetComponent<RectTransform> ();
		selectTransform2 = transform2.GetComponent<RectTransform> ();

		text1 = selectButton1.transform.Find ("Text").GetComponent<Text> ();
		text2 = selectButton2.transform.Find ("Text").GetComponent<Text> ();

		answer = transform.Find ("Answer").GetComponent<CanvasGroup> ();
		answerText = answer.transform.Find ("Text").GetComponent<Text> ();

		separator = transform.Find ("Separator").GetComponent<CanvasGroup> ();

		img1 = transform.Find ("img1").GetComponent<RectTransform> ();
		img2 = transform.Find ("img2").GetComponent<RectTransform> ();
		img3 = separator.transform.Find ("img3").GetComponent<RectTransform> ();
		img4 = separator.transform.Find ("img4").GetComponent<RectTransform> ();

		text1.text = BlockItem.Text1;
		text2.text = BlockItem.Text2;
		selectButton1.onClick.AddListener (OnSelect1);
		selectButton2.onClick.AddListener (OnSelect2);
	}
		
	// ボタンが選択された
	private void OnSelect1 ()
	{
		// A click counts only before any choice has been made, or while the game is at its end,
		// when the other button is re-enabled.
		if (selected == 0 || Game.Instance.IsEnd) {
			Game.Instance.Select (BlockItem, BlockItem.Block1);

			selected = 1;
			selectButton1.interactable = selectButton2.interactable = false;

			answerText.text = BlockItem.Text1;

			// This timestamp starts the one-second fade in OnUpdate.
			selectedTime = DateTime.UtcNow;
		}
	}

	private void OnSelect2 ()
	{
		if (selected == 0 || Game.Instance.IsEnd) {
			Game.Instance.Select (BlockItem, BlockItem.Block2);

			selected = 2;
			selectButton1.interactable = selectButton2.interactable = false;

			answerText.text = BlockItem.Text2;

			selectedTime = DateTime.UtcNow;
		}
	}

	public void Select1 ()
	{
		selected = 1;
		// Because the time is MinValue, the next OnUpdate applies the finished fade immediately,
		// with no call to Game.Select.
		selectedTime = DateTime.MinValue;
		selectButton1.interactable = selectButton2.interactable = false;
		answerText.text = BlockItem.Text1;
		OnUpdate ();
	}

	public void Select2 ()
	{
		selected = 2;
		selectedTime = DateTime.MinValue;
		selectButton1.interactable = selectButton2.interactable = false;
		answerText.text = BlockItem.Text2;
		OnUpdate ();
	}


	protected override void OnUpdateGui ()
	{
		const float w = 850;
		float ww = rectTransform.rect.width - w;

		// ボタンの位置の調整
		float bx = Mathf.Round (Utils.Lerp (-394.0f + 550.0f, 0, (ww - 100.0f) / (906.0f - 100.0f)));
		selectTransform1.anchoredPosition3D = new Vector3 (bx, selectTransform1.anchoredPosition3D.y, selectTransform1.anchoredPosition3D.z);
		selectTransform2.anchoredPosition3D = new Vector3 (-bx, selectTransform2.anchoredPosition3D.y, selectTransform2.anchoredPosition3D.z);

		// img の調整
		float span = (rectTransform.rect.width - 338) * 0.5f;
		// Each decorative image takes half the width left after 338 units; for example, width 1000
		// gives 331.
		img1.sizeDelta = img2.sizeDelta = img3.sizeDelta = img4.sizeDelta = new Vector2 (span, 54);
	}

	protected override void OnBeginAnimation ()
	{
		// アニメーションを開始したフラグを立てる。
		isGradient = true;

		// グラデーション表示の特殊ボタンを探す。
		FindComponents (transform);
	}


	protected override void OnUpdate ()
	{
		if (isGradient) {
			const float gradientW = 0.1953125f;

			// TextItem と同じ算出計算
			float ticks = (float)(Span.TotalSeconds / BlockItem.ShowTime.TotalSeconds);
			// Progress through ShowTime, clamped at 1. It also drives the graphics' alpha.
			if (ticks > 1) {
				ticks = 1;
			}

			// 透明度の調整
			foreach (var g in graphics) {
				g.color = new Color (g.color.r, g.color.g, g.color.b, ticks);
			}

			// アルファ値の変動の算出
			float value = Utils.Serp2 (ticks) * 0.5f;
			// Alpha is opaque between 0.5±value and ramps to zero over gradientW outside that. For
			// example, value 0.25 gives opaque from 0.25 to 0.75, reaching zero at 0.0546875 and
			// 0.9453125.
			var list = new GradientAlphaKey[] {
				new GradientAlphaKey (0.0f, 0.5f - value - gradientW),
				new GradientAlphaKey (1.0f, 0.5f - value),
				new GradientAlphaKey (1.0f, 0.5f + value),
				new GradientAlphaKey (0.0f, 0.5f + value + gradientW)
			};
			// The band has opened fully once value reaches 0.5. The effects are then switched off
			// and isGradient cleared, which lets IsWait turn false.
			if (list [1].time <= 0) {
				foreach (var g in gradients) {
					g.isEnabled = false;
				}
				isGradient = false;
			} else {
				foreach (var g in gradients) {
					g.isEnabled = true;
					g.gradient.alphaKeys = list;
				}
			}
		}

		if (selected > 0) {
			// フェードアウトアニメーション
			float ticks = (float)((DateTime.UtcNow - selectedTime).TotalSeconds);
			// Seconds since the click, clamped to 1.
			if (ticks > 1)
				ticks = 1;

			float ticks2 = Utils.Serp2 (ticks);

			// The chosen button fades out over the full second. The other fades from
			// selectAlphaDelta to 0 within the first half. The answer fades in during the second
			// half.
			if (selected == 1) {
				selectCanvas1.alpha = 1 - ticks2;
				selectCanvas2.alpha = Utils.Serp2 (selectAlphaDelta, 0, Utils.Serp2 (Mathf.Min (1, ticks * 2.0f)));
			} else if (selected == 2) {
				selectCanvas1.alpha = Utils.Serp2 (selectAlphaDelta, 0, Utils.Serp2 (Mathf.Min (1, ticks * 2.0f)));
				selectCanvas2.alpha = 1 - ticks2;
			}
			answer.alpha = Utils.Serp2 (Mathf.Max (0, (ticks - 0.5f) * 2.0f));
			separator.alpha = Utils.Serp2 (Mathf.Max (separatorAlphaDelta, (ticks - 0.5f) * 2.0f));
		}


		// Applied after the fade on every frame while the game is at its end. The answer is
		// hidden, the separator shown, the chosen button dimmed to half, and the other button
		// re-enabled.
		if (Game.Instance != null && Game.Instance.IsEnd) {
			answer.alpha = 0;
			separator.alpha = 1;
			if (selected == 1) {
				selectCanvas1.alpha = 0.5f;
				selectCanvas2.alpha = 1;
				selectButton2.interactable = true;
			} else {
				selectCanvas1.alpha = 1;
				selectCanvas2.alpha = 0.5f;
				selectButton1.interactable = true;
			}
			selectAlphaDelta = 0.5f;
			separatorAlphaDelta = 1f;
		}
	}

	/// <summary>
	/// 下にあるイベントを処理するか
	/// </summary>
	public override bool IsWait {
		// Stays true until the band has fully opened and a choice has been made.
		get { return isGradient || selected == 0; }
	}
}
