using System.Collections.Generic;
using Rewired;

public static class ControlsUtil
{
	private const int CategoryId = 0;

	private const int LayoutId = 0;

	private static readonly Dictionary<string, string> shortNames = new Dictionary<string, string>
	{
		{ "Left Arrow", "Left" },
		{ "Right Arrow", "Right" },
		{ "Up Arrow", "Up" },
		{ "Down Arrow", "Down" },
		{ "Left Shift", "L-Shift" },
		{ "Right Shift", "R-Shift" },
		{ "Left Control", "L-Ctrl" },
		{ "Right Control", "R-Ctrl" },
		{ "Left Alt", "L-Alt" },
		{ "Right Alt", "R-Alt" },
		{ "Return", "Enter" },
		{ "Escape", "Esc" },
		{ "Page Up", "PgUp" },
		{ "Page Down", "PgDn" },
		{ "Left Mouse Button", "Left Click" },
		{ "Right Mouse Button", "Right Click" },
		{ "Middle Mouse Button", "Middle Click" }
	};

	public static ControllerType GetControllerType(GameMaster gm, bool distinguishMouse)
	{
		Controller controller = gm.player.controllers.GetLastActiveController();
		if (controller == null)
		{
			return ControllerType.Keyboard;
		}
		if (controller.type == ControllerType.Mouse && !distinguishMouse)
		{
			return ControllerType.Keyboard;
		}
		return controller.type;
	}

	public static bool WasMouseJustUsed(GameMaster gm)
	{
		return GetControllerType(gm, true) == ControllerType.Mouse;
	}

	public static string GetButtonName(GameMaster gm, string actionName)
	{
		return GetButtonName(gm, actionName, true);
	}

	public static string GetButtonName(GameMaster gm, string actionName, bool positive)
	{
		InputAction action = ReInput.mapping.GetAction(actionName);
		if (action == null)
		{
			return actionName;
		}
		Pole pole = positive ? Pole.Positive : Pole.Negative;
		foreach (ControllerType controllerType in BoundControllerTypes(GetControllerType(gm, false)))
		{
			foreach (ActionElementMap elementMap in gm.player.controllers.maps.ElementMapsWithAction(controllerType, action.id, true))
			{
				if (elementMap.axisContribution == pole)
				{
					return elementMap.elementIdentifierName;
				}
			}
		}
		return string.Empty;
	}

	public static string SimplifyButtonName(string buttonName)
	{
		if (buttonName == null)
		{
			return string.Empty;
		}
		string shortName;
		if (shortNames.TryGetValue(buttonName, out shortName))
		{
			return shortName;
		}
		if (buttonName.StartsWith("Keypad "))
		{
			return "Num " + buttonName.Substring(7);
		}
		return buttonName;
	}

	public static void UpdateButton(GameMaster gm, ControlsMenuModel.ActionInfo actionInfo, ControllerPollingInfo pollingInfo)
	{
		if (!pollingInfo.success)
		{
			return;
		}
		ControllerMap map = gm.player.controllers.maps.GetMap(pollingInfo.controllerType, pollingInfo.controllerId, CategoryId, LayoutId);
		if (map == null)
		{
			return;
		}
		RemoveBindings(gm, actionInfo, pollingInfo.controllerType);
		map.ReplaceOrCreateElementMap(new ElementAssignment(pollingInfo.elementType, pollingInfo.elementIdentifierId, actionInfo.axisRange, pollingInfo.keyboardKey, actionInfo.actionId, actionInfo.axisContribution, false));
	}

	public static void RemoveButton(GameMaster gm, ControlsMenuModel.ActionInfo actionInfo)
	{
		RemoveBindings(gm, actionInfo, GetControllerType(gm, false));
	}

	private static void RemoveBindings(GameMaster gm, ControlsMenuModel.ActionInfo actionInfo, ControllerType controllerType)
	{
		foreach (ControllerType boundType in BoundControllerTypes(controllerType))
		{
			foreach (ActionElementMap elementMap in gm.player.controllers.maps.ElementMapsWithAction(boundType, actionInfo.actionId, false))
			{
				if (elementMap.axisContribution == actionInfo.axisContribution)
				{
					elementMap.controllerMap.DeleteElementMap(elementMap.id);
				}
			}
		}
	}

	private static ControllerType[] BoundControllerTypes(ControllerType controllerType)
	{
		if (controllerType == ControllerType.Joystick)
		{
			return new ControllerType[] { ControllerType.Joystick };
		}
		return new ControllerType[] { ControllerType.Keyboard, ControllerType.Mouse };
	}
}
