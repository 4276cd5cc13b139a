/// <summary>
/// ゲームの 状態
/// </summary>
public class GameAction 
{
	public GameAction ()
	{
	
	}

	/// <summary>
	/// ゲーム開始からの時間
	/// </summary>
	public float Ticks {
		get { return ticks; }
	}

	/// <summary>
	/// Running sum of every span passed to Update, counted from when this action was created.
	/// </summary>
	private float ticks = 0;

	/// <summary>
	/// 周期的に呼ばれる
	/// </summary>
	public void Update(float span) {
		// Ticks is advanced before OnUpdate, so subclasses already see the time that includes the
		// current frame.
		ticks += span;
		OnUpdate (span);
	}
	protected virtual void OnUpdate (float span)
	{

	}

	/// <summary>
	/// Game インスタンス
	/// </summary>
	public Game Game { get { return global::Game.Instance; } }
}

/// <summary>
/// 待つ
/// </summary>
public class Delay : GameAction
{
	public Delay (float value, GameAction next)
	{
		this.Value = value;
		this.Next = next;
	}

	/// <summary>
	/// 次のアクションに移るまでの時間
	/// </summary>
	public float Value { get; private set; }

	/// <summary>
	/// 次のアクション
	/// </summary>
	public GameAction Next { get; private set; }

	protected override void OnUpdate (float span)
	{
		// Once the accumulated time reaches Value, control passes to Next. Next counts its own
		// Ticks from zero.
		if (Ticks >= Value) {
			Game.GameAction = Next;
		}
	}
}

/// <summary>
/// ブラックアウトからのフェードアウト処理
/// </summary>
public class FadeOutBlack : GameAction
{
	public FadeOutBlack ()
	{

	}

	protected override void OnUpdate (float span)
	{
		// Brightness follows Serp2 over the first 2 units of time; for example, at Ticks 1 it is
		// Serp2(0.5).
		if (Ticks < 2.0) {
			float alpha;
			alpha = Utils.Serp2 (Ticks / 2);
		
			Game.Splash.color = new UnityEngine.Color (alpha, alpha, alpha, 1.0f);
		} else {
			// After the fade, the splash is snapped to full white, the title animation starts, and
			// music begins.
			this.Game.Splash.color = UnityEngine.Color.white;
			this.Game.GameAction = new TittleAnimation ();
			this.Game.PlayMusic ();
		}
	}
}

public class TittleAnimation : GameAction
{
	private float tittleBegin1;
	private float tittleEnd1;

	private float tittleBegin2;
	private float tittleEnd2;

	public TittleAnimation ()
	{
		// The start and end x for title 1 are equal, so it only fades in. Title 2 starts 50 units
		// left of its current position and slides into place. The end positions are read from the
		// current layout, so this must run before anything moves the titles.
		tittleBegin1 = this.Game.tittleTransform1.anchoredPosition.x;
		tittleBegin2 = this.Game.tittleTransform2.anchoredPosition.x - 50;

		tittleEnd1 = this.Game.tittleTransform1.anchoredPosition.x;
		tittleEnd2 = this.Game.tittleTransform2.anchoredPosition.x;
	}

	protected override void OnUpdate (float span)
	{
		if (Ticks <= 2.5) {
			float alpha = Ticks / 2;
			// Title 1 animates over the first 2 units of time, when alpha runs from 0 to 1.
			if (alpha <= 1) {
				this.Game.tittleTransform1.anchoredPosition = new UnityEngine.Vector2 (Utils.Serp2 (tittleBegin1, tittleEnd1, alpha), this.Game.tittleTransform1.anchoredPosition.y);
				this.Game.Tittle1.color = new UnityEngine.Color (1, 1, 1, Utils.SerpInv (alpha));
			} else {
				this.Game.tittleTransform1.anchoredPosition = new UnityEngine.Vector2 (tittleEnd1, this.Game.tittleTransform1.anchoredPosition.y);
				this.Game.Tittle1.color = new UnityEngine.Color (1, 1, 1, 1);
			}

			// Title 2 lags by a quarter of the range. At Ticks 1, title 1 is at 0.5 and title 2 at
			// 0.25. At Ticks 2.5, title 2 reaches 1.0 exactly as this branch ends.
			alpha -= 0.25f;
			if (alpha > 0) {
				this.Game.tittleTransform2.anchoredPosition = new UnityEngine.Vector2 (Utils.Serp2 (tittleBegin2, tittleEnd2, alpha), this.Game.tittleTransform2.anchoredPosition.y);
				this.Game.Tittle2.color = new UnityEngine.Color (1, 1, 1, Utils.SerpInv (alpha));
			}
		} else {
			// Final positions and opacity are forced so no partial frame remains, then a 2-unit
			// Delay leads into MainAction.
			this.Game.tittleTransform1.anchoredPosition = new UnityEngine.Vector2 (tittleEnd1, this.Game.tittleTransform1.anchoredPosition.y);
			this.Game.Tittle1.color = new UnityEngine.Color (1, 1, 1, 1);
			this.Game.tittleTransform2.anchoredPosition = new UnityEngine.Vector2 (tittleEnd2, this.Game.tittleTransform2.anchoredPosition.y);
			this.Game.Tittle2.color = new UnityEngine.Color (1, 1, 1, 1);
			this.Game.GameAction = new Delay (2, new MainAction ());
		}
	}
}

/// <summary>
/// ゲームのメインアクション
/// </summary>
public class MainAction : GameAction
{

	public MainAction ()
	{
	}

	protected override void OnUpdate (float span)
	{
		if (Ticks < 1) {
			// The splash and both titles fade out over the first unit of time, then are held
			// transparent.
			this.Game.Splash.color = new UnityEngine.Color (1, 1, 1, Utils.Serp2 (1 - Ticks));
			this.Game.Tittle2.color = this.Game.Tittle1.color = new UnityEngine.Color (1, 1, 1, Utils.SerpInv (1 - Ticks));
		} else {
			this.Game.Splash.color = this.Game.Tittle2.color = this.Game.Tittle1.color = new UnityEngine.Color (1, 1, 1, 0.0f);
		}

		// The game itself is updated on every frame, including during the fade.
		Game.Update (span);
	}
}
