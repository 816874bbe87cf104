// Stand-in for the Prime31 Facebook plug-in's share dialog content.
namespace Prime31
{
	public class FacebookShareContent
	{
		public string contentURL;
		public string quote;
	}
}
