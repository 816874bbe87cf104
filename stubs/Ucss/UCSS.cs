// Stand-in for the Ucss asset's entry point (its HTTP service).
namespace Ucss
{
	public class UCSS
	{
		public static HttpService HTTP
		{
			get { return HttpService.Instance; }
		}
	}
}
