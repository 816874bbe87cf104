// Stand-in for the Prime31 plug-in's HTTP verb enum of Graph requests.
namespace Prime31
{
	public enum HTTPVerb
	{
		GET,
		POST
	}
}
