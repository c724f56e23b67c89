/*
 * Checks SimpleJSON parsing, reading, editing and writing back. It covers typed reads, appending
 * and removing array items, and round trips through each text form. It also covers missing keys
 * that read as null yet attach on write, string escapes and negative numbers, and the
 * tag-then-count layout of the binary form.
 */
using System.IO;
using SimpleJSON;
using Xunit;

public class JsonTests
{
	[Fact]
	public void ParseReadEditWriteBack()
	{
		JSONNode root = JSONNode.Parse("{ \"S0\" : [ { \"linecode\" : \"L1\", \"priority\" : 2 } ], \"name\" : \"a\\\"b\" }");
		Assert.Equal("L1", (string)root["S0"][0]["linecode"]);
		Assert.Equal(2, root["S0"][0]["priority"].AsInt);
		Assert.Equal("a\"b", (string)root["name"]);
		root["name"] = "Lella";
		JSONArray list = (JSONArray)root["S0"];
		// Assigning at index Count appends a new item, so the count grows from 1 to 2.
		list[list.Count] = "extra";
		Assert.Equal(2, list.Count);
		Assert.Equal("extra", (string)list.Remove(1));
		Assert.Equal(1, list.Count);
		JSONNode again = JSONNode.Parse(root.ToString());
		Assert.Equal(root, again);
		Assert.Equal("Lella", (string)again["name"]);
		Assert.Equal(again, JSONNode.Parse(root.ToJSON(0)));
		Assert.Equal(again, JSONNode.Parse(root.ToString("")));
	}

	[Fact]
	public void MissingKeyOrIndexIsNullAndWriteAttaches()
	{
		JSONNode root = JSONNode.Parse("{ \"S0\" : [ ], \"empty\" : \"\" }");
		// A missing key returns a node that compares equal to null, yet it can still be written
		// through, as the assignments below show.
		Assert.True(root["S1"] == null);
		Assert.True(root["S0"][3] == null);
		Assert.Null((string)root["S1"]);
		Assert.Equal(0, root["S1"].AsInt);
		Assert.True(root["empty"] != null);
		Assert.True(root["empty"].Equals(string.Empty));
		root["S1"]["linecode"] = "L9";
		root["S2"][0] = "x";
		Assert.Equal("L9", (string)root["S1"]["linecode"]);
		Assert.Equal("x", (string)root["S2"][0]);
		// The count rises from two to four because the writes above attached S1 and S2.
		Assert.Equal(4, root.Count);
	}

	[Fact]
	public void EscapesAndNegativeNumbers()
	{
		JSONNode root = JSONNode.Parse("[ \"caf\\u00e9\\n\\t\\\\\", -42 ]");
		Assert.Equal("caf\u00e9\n\t\\", (string)root[0]);
		Assert.Equal(-42, root[1].AsInt);
		Assert.Equal("caf\u00e9\n\t\\", (string)JSONNode.Parse(root.ToString())[0]);
	}

	[Fact]
	public void SerializeArrayWritesTagThenCount()
	{
		MemoryStream stream = new MemoryStream();
		JSONNode.Parse("[ \"a\", \"b\" ]").Serialize(new BinaryWriter(stream));
		BinaryReader reader = new BinaryReader(new MemoryStream(stream.ToArray()));
		// The binary form begins with the array tag byte, then the element count as a 32-bit int,
		// then each element with its own tag.
		Assert.Equal((byte)JSONBinaryTag.Array, reader.ReadByte());
		Assert.Equal(2, reader.ReadInt32());
		Assert.Equal((byte)JSONBinaryTag.Value, reader.ReadByte());
		Assert.Equal("a", reader.ReadString());
	}
}
