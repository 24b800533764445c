/*
 * Drives the chat box through Program commands and checks the text it shows: sent chat lines with
 * a colored sender tag, the skill and system message forms, a log cut to its newest lines, and the
 * toggle that moves the box, scales its window and swaps the button sprite.
 */
using UnityEngine;
using Xunit;

public class ChatBoxTests : GameTest {
	string Log {
		get { return Program.chatBox.chatContent.text; }
	}

	[Fact]
	public void SentChatShowsThroughTheRoomBesideTheSkillAndSystemForms() {
		Start("android", "1");
		Program.Do("chat hello");
		Assert.Equal("<color=lightblue>Player</color> : hello", Log);
		// Sending a message also clears the input field.
		Assert.Equal(string.Empty, Program.chatBox.chatInputField.text);
		Program.chatBox.printMessage("Bob", "Fire", "12");
		Program.chatBox.printMessage("Welcome");
		Assert.Equal("<color=lightblue>Player</color> : hello\n<color=lightblue>Bob</color> use <color=red>Fire</color> with damage <color=orange>12</color>.\n<color=magenta>Welcome</color>", Log);
	}

	[Fact]
	public void LogKeepsTheNewestSixLines() {
		Start("android", "1");
		// Seven messages m1 to m7 are sent. The six-line log drops m1, so m2 is the first line and
		// m7 the last.
		for(int i = 1; i <= 7; i++) {
			Program.Do("chat m" + i);
		}
		string[] lines = Log.Split('\n');
		Assert.Equal(6, lines.Length);
		Assert.EndsWith(": m2", lines[0]);
		Assert.EndsWith(": m7", lines[5]);
	}

	[Fact]
	public void ToggleMovesTheBoxScalesTheWindowAndSwapsTheButton() {
		Start("android", "1");
		// At start the box is hidden: x is -462 and the window has scale 0. Each toggle shifts x
		// by 330, to -792 and back again.
		Assert.Equal(-462f, Program.chatBox.gameObject.transform.localPosition.x);
		Assert.Equal(0f, Program.chatBox.chatWindow.transform.localScale.x);
		Assert.Equal("chat_show", Program.chatBox.hideShowChatRoomButton.sprite.name);
		Program.Do("toggle");
		Assert.Equal(-792f, Program.chatBox.gameObject.transform.localPosition.x);
		Assert.Equal(1f, Program.chatBox.chatWindow.transform.localScale.x);
		Assert.Equal("chat_hide", Program.chatBox.hideShowChatRoomButton.sprite.name);
		Program.Do("toggle");
		Assert.Equal(-462f, Program.chatBox.gameObject.transform.localPosition.x);
	}
}
