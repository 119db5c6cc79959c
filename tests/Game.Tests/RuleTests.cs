/*
 * Tests game rules directly, with no scene and no server. The rules covered are AES wire and story
 * encryption, the register rule, Condition flags, CharacterName lookups, StoryList reordering and
 * StoryType numbering. CheckUser is bound by reflection because its class is internal to the game
 * assembly. List and Texts give each StoryList item a one-letter text, so an order can be read as
 * a short string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Xunit;

/// <summary>Pure game rules: no scene, no server.</summary>
public class RuleTests
{
	// Asset is internal to the game assembly.
	static readonly Func<string, string, bool> CheckUser = (Func<string, string, bool>)Delegate.CreateDelegate(
		typeof(Func<string, string, bool>), typeof(MsgBox).Assembly.GetType("Asset").GetMethod("CheckUser"));

	[Fact]
	public void AesWireFormatAndStoryKeyRoundTrip()
	{
		string json = "{\"username\":\"玩家1\",\"password\":\"abc123\"}";
		// Encrypt returns the UTF-8 bytes of base64 text, and that text equals the base64 of
		// EncryptStringToBytes. The posted form is therefore base64 of the raw ciphertext.
		string posted = Encoding.UTF8.GetString(AES.Encrypt(json, WWWPost.AESkeybytes, WWWPost.AESiv));
		Assert.Equal(Convert.ToBase64String(AES.EncryptStringToBytes(json, WWWPost.AESkeybytes, WWWPost.AESiv)), posted);
		Assert.Equal(json, AES.Decrypt(posted, WWWPost.AESkeybytes, WWWPost.AESiv));

		// The story functions round-trip the JSON, and their output is not just the base64 of the
		// plaintext.
		string story = AES.AESEncrypt(json, string.Empty);
		Assert.NotEqual(Convert.ToBase64String(Encoding.UTF8.GetBytes(json)), story);
		Assert.Equal(json, AES.AESDecrypt(story, string.Empty));
		// Passing a different key argument produces a different ciphertext.
		Assert.NotEqual(story, AES.AESEncrypt(json, "<AES_KEY>"));
	}

	/// <summary>
	/// From the cases: the user name needs at least 3 characters and the password at least 6. An
	/// underscore, Chinese characters or a space makes the pair invalid.
	/// </summary>
	[Theory]
	[InlineData("abc", "123456", true)]
	[InlineData("Player9", "Passw0rd", true)]
	[InlineData("ab", "123456", false)]
	[InlineData("abc", "12345", false)]
	[InlineData("ab_c", "123456", false)]
	[InlineData("玩家一号", "123456", false)]
	[InlineData("abc", "123 456", false)]
	public void RegisterRule(string user, string password, bool valid)
	{
		Assert.Equal(valid, CheckUser(user, password));
	}

	[Fact]
	public void ConditionSetsUpdatesAndDefaultsToFalse()
	{
		// The indexer returns false for a name never set. SetCondition updates an existing name
		// instead of adding a duplicate, so four calls leave two names, and Clear drops all of
		// them.
		Condition c = new Condition();
		Assert.False(c["雪女幼年"]);
		c.SetCondition("雪女幼年", true);
		c.SetCondition("狂骨幼年", false);
		c.SetCondition("雪女幼年", false);
		c.SetCondition("狂骨幼年", true);
		Assert.False(c["雪女幼年"]);
		Assert.True(c["狂骨幼年"]);
		Assert.Equal(2, c.Cd_Name.Count);
		c.Clear();
		Assert.False(c["狂骨幼年"]);
	}

	[Fact]
	public void CharacterNameMapsNamesAndIdsBothWays()
	{
		// The bool picks the column returned, true for the ID and false for the name, and the key
		// may be either a name or an ID. An unknown key returns an empty string. The setter writes
		// into the chosen column at the matching row, so cn[false, "雪女"] renames row 0, which it
		// finds by name.
		CharacterName cn = new CharacterName { C_Name = new[] { "雪女", "狂骨" }, C_ID = new[] { "001", "002" } };
		Assert.Equal("001", cn[true, "雪女"]);
		Assert.Equal("001", cn[true, "001"]);
		Assert.Equal("狂骨", cn[false, "002"]);
		Assert.Equal("狂骨", cn[false, "狂骨"]);
		Assert.Equal(string.Empty, cn[true, "白泽"]);
		cn[true, "雪女"] = "010";
		cn[false, "002"] = "天狗";
		cn[false, "雪女"] = "雪姬";
		Assert.Equal(new[] { "010", "002" }, cn.C_ID);
		Assert.Equal(new[] { "雪姬", "天狗" }, cn.C_Name);
	}

	static StoryList List(params string[] texts)
	{
		// The root list has type 指令, and each item is a StoryNormal of type 其他 whose text is one
		// letter.
		StoryList list = new StoryList(StoryType.指令, "主列表", string.Empty);
		foreach (string t in texts)
			list.storyObject.Add(new StoryNormal(StoryType.其他, t));
		return list;
	}

	static string Texts(StoryList list) => string.Join("", list.storyObject.ConvertAll(o => o.storyText));

	[Fact]
	public void StoryListMoves()
	{
		StoryList l = List("a", "b", "c", "d");
		// MoveUp(2) swaps indices 2 and 1, turning abcd into acbd. MoveDown(2) swaps 2 and 3,
		// giving acdb. ExChange(0,3) gives bcda. Indices out of range return false.
		l.MoveUp(2);
		Assert.Equal("acbd", Texts(l));
		l.MoveDown(2);
		Assert.Equal("acdb", Texts(l));
		Assert.True(l.ExChange(0, 3));
		Assert.Equal("bcda", Texts(l));
		Assert.False(l.ExChange(0, 4));
		Assert.False(l.ExChange(-1, 0));

		l = List("a", "b", "c", "d");
		// SetSibling takes an item out and reinserts it at the new index. For (0,2), abcd becomes
		// bcd and then bcad. For (3,1), bcad becomes bca and then bdca. The same index or an
		// out-of-range index returns false and leaves the list unchanged.
		Assert.True(l.SetSibling(0, 2));
		Assert.Equal("bcad", Texts(l));
		Assert.True(l.SetSibling(3, 1));
		Assert.Equal("bdca", Texts(l));
		Assert.False(l.SetSibling(1, 1));
		Assert.False(l.SetSibling(0, 4));
		Assert.Equal("bdca", Texts(l));
	}

	[Fact]
	public void StoryTypesKeepTheStoryFileNumbering()
	{
		// The enum lengths must match Story's count constants, and the fixed numbers pin each
		// type's position. The StoryNormal constructor that takes a string parses the type from
		// its name.
		Assert.Equal(Story.StoryTypeCount, Enum.GetValues(typeof(StoryType)).Length);
		Assert.Equal(Story.ExpressionCount, Enum.GetValues(typeof(DialogueExpression)).Length);
		Assert.Equal(0, (int)StoryType.对话);
		Assert.Equal(13, (int)StoryType.背景音乐);
		Assert.Equal(15, (int)StoryType.指令);
		Assert.Equal(StoryType.模型动作, new StoryNormal("模型动作", "idle,0").storyType);
	}
}
