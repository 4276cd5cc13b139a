using System;

/// <summary>
/// Game の Block を使用して生成された アイテム
/// </summary>
public class GameItem
{
	/// <summary>
	/// New
	/// </summary>
	public GameItem (BlockItem blockItem, DateTime startTime)
	{
		BlockItem = blockItem;
		GuiItem = BaseItem.Create (blockItem, startTime);
	}

	/// <summary>
	/// BlockItem
	/// </summary>
	public BlockItem BlockItem {
		get;
		private set;
	}

	/// <summary>
	/// GUI items.
	/// </summary>
	public BaseItem GuiItem {
		get;
		private set;
	}
}
