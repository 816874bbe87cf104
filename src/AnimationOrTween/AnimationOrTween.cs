namespace AnimationOrTween
{
	/// <summary>
	/// Define which direction to play the tween in.
	/// </summary>
	public enum Direction
	{
		/// <summary>
		/// The sign gives the play direction, and Toggle reverses the current one.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	/// <summary>
	/// What to do if the tween is disabled after it finishes.
	/// </summary>
	public enum DisableCondition
	{
		DoNotDisable = 0,
		DisableAfterForward = 1,
		/// <summary>
		/// The sign matches Direction, so it can be compared with the direction that just finished
		/// playing.
		/// </summary>
		DisableAfterReverse = -1,
	}

	/// <summary>
	/// What to do with the tween target if the tween is disabled.
	/// </summary>
	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
		IgnoreDisabledState = 2,
	}

	/// <summary>
	/// Event triggers that can activate a tween.
	/// </summary>
	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		/// <summary>
		/// The plain triggers fire on both states. The True and False variants fire on only one of
		/// them.
		/// </summary>
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}
}
