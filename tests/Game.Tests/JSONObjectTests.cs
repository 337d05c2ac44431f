/*
 * Builds a nested JSON object the way the server saves are written, checks its compact text, then
 * parses text with the four-argument constructor. Keys are found through
 * ServerRecorder.GetKeyIndex, which gives a key's position in the object's list, or -1.
 */
using Xunit;

public class JSONObjectTests
{
	[Fact]
	public void WritesAnObjectAsTheServerSavesDoAndReadsItBack()
	{
		JSONObject save = new JSONObject(JSONObject.Type.OBJECT);
		save.AddField("wm", 1);
		JSONObject states = new JSONObject(JSONObject.Type.OBJECT);
		JSONObject line = new JSONObject(JSONObject.Type.ARRAY);
		states.AddField("7", line);
		// The array is filled after it was added to states, and the text still shows [3,-2], so
		// states holds this same object.
		line.Add(3);
		line.Add(-2);
		save.AddField("mgs", states);

		Assert.Equal("{\"wm\":1,\"mgs\":{\"7\":[3,-2]}}", save.ToString());

		JSONObject read = new JSONObject(save.ToString(), -2, false, false);
		int mgs = ServerRecorder.GetKeyIndex(read, "mgs");
		// "mgs" was the second key added, so its index is 1.
		Assert.Equal(1, mgs);
		Assert.Equal("7", read.list[mgs].keys[0]);
		Assert.Equal(2, read.list[mgs].list[0].Count);
		Assert.Equal(-2, (int)read.list[mgs].list[0][1].n);
	}

	[Fact]
	public void ReadsStringsAndGivesNoKeysForText()
	{
		JSONObject reply = new JSONObject("{\"uid\":\"12\",\"si\":3}", -2, false, false);
		Assert.Equal("12", reply.list[ServerRecorder.GetKeyIndex(reply, "uid")].str);
		Assert.Equal(3, (int)reply.list[ServerRecorder.GetKeyIndex(reply, "si")].n);

		JSONObject notJson = new JSONObject("<html>", -2, false, false);
		// Text that is not JSON parses without throwing, and its lookups give -1.
		Assert.Equal(-1, ServerRecorder.GetKeyIndex(notJson, "uid"));
	}
}
