/*
 * Declares a two-value queue mode, Flush and Add, in the Prime31 namespace.
 */
namespace Prime31
{
	public enum TTSQueueMode
	{
		Flush,
		Add,
	}
}
