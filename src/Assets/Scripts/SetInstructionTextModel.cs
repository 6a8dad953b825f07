/*
 * Sets or clears the level's instruction prompt and advances at once. fromXML marks absent
 * optional attributes with defaults: -1 duration, null endCommand and 0 wait. toXML then skips
 * writing those. start localizes the text and uses the keyboard variant when a keyboard is in use
 * and one is given. It swaps bracketed actions for button names, then copies duration, end command
 * and wait to the level. An empty text clears all four values.
 */
using System.Xml;
using UnityEngine;
using System;
using Rewired;

public class SetInstructionTextModel : ScriptModel
{
	public string text;
	public string textForKeyboard;
	public float duration;
	public string endCommand;
	public float afterNoInputFor;

	public SetInstructionTextModel(NextScriptable nextScriptable) : base(nextScriptable)
	{
	}

	public override void fromXML(XmlElement elem) {
		text = elem.GetAttribute("text");
		if(elem.HasAttribute("textForKeyboard")) {
			textForKeyboard = elem.GetAttribute("textForKeyboard");
		}
		if(elem.HasAttribute("duration")) {
			duration = Util.ParseFloat(elem.GetAttribute("duration"));
		} else {
			// -1 marks that no duration was given; toXML writes duration only when it is greater
			// than -1.
			duration = -1;
		}
		if(elem.HasAttribute("endCommand")) {
			endCommand = elem.GetAttribute("endCommand");
		} else {
			endCommand = null;
		}
		if(elem.HasAttribute("afterNoInputFor")) {
			afterNoInputFor = Util.ParseFloat(elem.GetAttribute("afterNoInputFor"));
		} else {
			afterNoInputFor = 0;
		}
	}
		
	public override void toXML(XmlWriter writer)
	{
		writer.WriteStartElement("setInstructionText");
		writer.WriteAttributeString("text", text);
		if(textForKeyboard != null) {
			writer.WriteAttributeString("textForKeyboard", textForKeyboard);
		}
		if(duration > -1) {
			writer.WriteAttributeString("duration", duration.ToString());
		}
		if(endCommand != null) {
			writer.WriteAttributeString("endCommand", endCommand);
		}
		if(afterNoInputFor > 0) {
			writer.WriteAttributeString("afterNoInputFor", afterNoInputFor.ToString());
		}
		writer.WriteEndElement();
	}

	public override void start(LevelModel level)
	{
		// An empty text attribute clears the prompt instead of setting it, resetting duration to
		// -1 and the wait to 0.
		if(text != string.Empty) {
			ControllerType controllerType = ControlsUtil.GetControllerType(level.gm, false);
			string txt =  LocalizationHelper.LocalizeInstructionText(text);
			if(controllerType == ControllerType.Keyboard) {
				if(textForKeyboard != null) {
					txt = LocalizationHelper.LocalizeInstructionTextForKeyboard(textForKeyboard);
				}
			}
			level.instructionMessage = ParseInstructionText(level.gm, txt);
			level.instructionMessageDuration = duration;
			level.instructionMessageEndCommand = endCommand;
			// Keyboard players get no wait, so afterNoInputFor applies only to other controllers.
			if(controllerType == ControllerType.Keyboard) {
				level.instructionMessageWait = 0;
			} else {
				level.instructionMessageWait = afterNoInputFor;
			}
		} else {
			level.instructionMessage = null;
			level.instructionMessageDuration = -1;
			level.instructionMessageEndCommand = null;
			level.instructionMessageWait = 0;
		}
		nextScriptable.nextScript (this);
	}
		
	public override void onFrame(LevelModel level) {
	}		

	public override void onKey(string key, LevelModel level)
	{
	}

	/// <summary>
	/// Replaces each [action] token with the simplified button name bound to that action; for
	/// example, 'Press [Jump]' becomes 'Press ' followed by that button's name. The original input
	/// is scanned while edits go to ret, and one Replace covers every repeat of the same token.
	/// </summary>
	public static string ParseInstructionText(GameMaster gm, string input)
	{
		string ret = input;
		for (int i = 0; i < input.Length; i++) {
			if(input[i] == '[') {
				int lastIndex = input.IndexOf(']', i);
				string str = input.Substring(i + 1, lastIndex - (i + 1));
				string actionName = ControlsUtil.GetButtonName(gm, str);
				actionName = ControlsUtil.SimplifyButtonName(actionName);
				ret = ret.Replace("[" + str + "]", actionName);
			}
		}
		return ret;
	}
}
