using System;
using System.Collections.Generic;

/// <summary>
/// プレイヤーの進捗情報
/// </summary>
[Serializable]
public class PlayerData
{
	public PlayerData ()
	{
	
	}

	/// <summary>
	/// 表示の開始時間
	/// </summary>
	public DateTime Time;
	/// <summary>
	/// 選択肢表示のカーソル位置
	/// </summary>
	public int CurrentIndex;
	/// <summary>
	/// 最後にデータを保存していた日時
	/// </summary>
	public DateTime SystemTime;
	/// <summary>
	/// 選択肢画面　Wait 待ちかどうか
	/// </summary>
	public bool IsWait;

	/// <summary>
	/// 見た事がある項目の一覧
	/// </summary>
	public List<Guid> History = new List<Guid>();

	/// <summary>
	/// 音楽を再生するかどうか
	/// </summary>
	public bool IsMusicEnabled = true;
	/// <summary>
	/// スライダー音を再生するかどうか
	/// </summary>
	public bool IsSoundEnabled = true;

	public int ScrollToItem = -1;
}
