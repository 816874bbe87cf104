namespace Prime31
{
	public enum FacebookSessionLoginBehavior
	{
	    SSO_ONLY,
	    SSO_WITH_FALLBACK,
	    SUPPRESS_SSO
	}
	
	public enum FacebookSessionDefaultAudience
	{
	    None,
	    OnlyMe,
	    Friends,
	    Everyone
	}
	
	/// <summary>
	/// Members take implicit values from 0 to 3 in order, so reordering or inserting one changes
	/// each integer.
	/// </summary>
	public enum FacebookGameRequestActionType: int
	{
		None,
		Send,
		AskFor,
		Turn
	}
	
	
	public enum FacebookShareDialogMode
    {
        Automatic,
        Native,
        ShareSheet,
        Browser,
        Web,
        FeedBrowser,
        FeedWeb
    }
}
