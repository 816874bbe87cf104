/*
 * Declares four enums of options for Facebook login behavior, default audience, game request
 * actions and share dialog modes.
 */
namespace Prime31
{
	/// <summary>
	/// Members get implicit values counting up from zero in declaration order, so reordering or
	/// inserting changes their numbers.
	/// </summary>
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
	
	public enum FacebookGameRequestActionType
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
