// Stand-in for the Prime31 Facebook plug-in's typed answer of the Graph "me" request.
namespace Prime31
{
	public class FacebookMeResult
	{
		public string id;
		public string name;
	}
}
