// Stand-in for the Prime31 plug-ins' error object, built from the JSON the plug-in reports.
using System.Collections.Generic;

namespace Prime31
{
	public class P31Error
	{
		public string message;

		public static P31Error errorFromJson( string json )
		{
			P31Error error = new P31Error();
			Dictionary<string, object> fields = Json.decode( json ) as Dictionary<string, object>;
			error.message = fields != null && fields.ContainsKey( "message" ) ? fields[ "message" ].ToString() : json;
			return error;
		}
	}
}
