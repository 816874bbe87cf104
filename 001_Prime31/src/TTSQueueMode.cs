namespace Prime31
{
	/// <summary>
	/// Flush is 0 and Add is 1, so reordering members changes these integers.
	/// </summary>
	public enum TTSQueueMode: int
	{
		Flush,
		Add,
	}
}
