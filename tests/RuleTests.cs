/*
 * Checks how Block parses Item elements and the timing its items carry, and that an unreadable
 * save file gives a new game whose saved history starts with Play.Start. Each test creates a Play
 * and runs one frame before its checks.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

public class RuleTests
{
	/// <summary>
	/// Wraps the Item markup in a Block element with a fresh GUID and moves the reader onto it
	/// before Block.Load reads it.
	/// </summary>
	static Block Load(string items)
	{
		XmlReader xml = XmlReader.Create(new StringReader("<Block GUID=\"" + Guid.NewGuid() + "\">" + items + "</Block>"));
		xml.MoveToContent();
		Block block = new Block();
		block.Load(xml);
		return block;
	}

	[Fact]
	public void BlockLoadEndsABlockWithoutAChoiceInTheFinalItem()
	{
		using Play play = new Play();
		Host.RunFrame(0.1f);
		Assert.Equal(new[] { BlockItemType.Text, BlockItemType.Unknown }, Load("<Item Type=\"Text\" Text=\"hello\" />").Select(item => item.Type));
		Assert.Equal(BlockItemType.Unknown, Assert.Single(Load("")).Type);
		Assert.Equal(BlockItemType.Select, Assert.Single(Load("<Item Type=\"Select\" Select1=\"pump\" Select2=\"boats\" />")).Type);
		XmlReader xml = XmlReader.Create(new StringReader("<Story><Block GUID=\"" + Guid.NewGuid() + "\" /><Block GUID=\"" + Guid.NewGuid() + "\"><Item Type=\"Text\" Text=\"hello\" /></Block></Story>"));
		// The first of two sibling blocks has no items, and Load yields only the ending Unknown
		// item rather than reading on into the next block's Text item.
		xml.ReadToFollowing("Block");
		Block empty = new Block();
		empty.Load(xml);
		Assert.Equal(BlockItemType.Unknown, Assert.Single(empty).Type);
	}

	[Fact]
	public void BlockItemDelayAndShowTimeFollowItsType()
	{
		using Play play = new Play();
		Host.RunFrame(0.1f);
		Block block = Load("<Item Type=\"Text\" Text=\"hello\" /><Item Type=\"Text\" Text=\"none\" /><Item Type=\"Wait\" Text=\"deck\" Time=\"2\" />");
		Assert.Equal(("Hello? Is anyone there?", TimeSpan.FromSeconds(23 / 25f), TimeSpan.FromSeconds(23 / 43f)), (block[0].Text, block[0].Delay, block[0].ShowTime));
		Assert.Equal((TimeSpan.Zero, TimeSpan.FromSeconds(0.5)), (block[1].Delay, block[1].ShowTime));
		Assert.Equal((TimeSpan.FromSeconds(1), TimeSpan.FromMinutes(2)), (block[2].Delay, block[2].ShowTime));
		// Index 3 exists although three items were given, because Load appends the Unknown ending
		// item, as the first test shows.
		Assert.Equal((TimeSpan.FromSeconds(3), TimeSpan.Zero), (block[3].Delay, block[3].ShowTime));
		BlockItem choice = Load("<Item Type=\"Select\" />")[0];
		Assert.Equal((TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(0.5)), (choice.Delay, choice.ShowTime));
	}

	[Fact]
	public void AnUnreadableSaveStartsANewGameThatSaves()
	{
		using Play play = new Play();
		File.WriteAllText(play.SavePath, "not a save");
		Host.RunFrame(0.1f);
		Assert.NotNull(play.Game.transform.Find("ComicsItem"));
		play.Scene.Command("music");
		Assert.Equal(new[] { Play.Start }, play.Saved.History);
	}
}
