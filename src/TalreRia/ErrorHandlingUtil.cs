/*
 * Turns a failed network response into a localized, user-facing error text.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TalreRia
{
	public static class ErrorHandlingUtil
	{
		public static string ParseResponseErrors( NetMsg.Response errorResponse, string errorKey = "error" )
		{
			// Falls back to the generic "ErrorText" unless the body is a JSON object whose
			// errorKey value is itself an object.
			Dictionary<string, object> json = MiniJSON.Json.Deserialize( errorResponse.rawRequest.text ) as Dictionary<string, object>;
			if( json != null && json.ContainsKey( errorKey ) )
			{
				object jsonError;
				var success = json.TryGetValue( errorKey, out jsonError );
				var jsonErrorArray = jsonError as Dictionary<string, object>;
				if( success && jsonErrorArray != null )
				{
					return ParseResponseErrors( jsonErrorArray );
				}
			}

			return LanguageManager.Get( "ErrorText" );
		}
		
		public static string ParseResponseErrors( Dictionary<string, object> errors )
		{
			// Starts with a localized header line, then adds " - msg \n" for each element of each
			// enumerable value. Values that are not enumerable add nothing.
			string errorString = LanguageManager.Get( "ErrorListVerify" ) + "\n";
			
			foreach( KeyValuePair<string, object> kv in errors )
			{
				var opt = kv.Value as IEnumerable ;
				if (opt != null)
				{
					foreach( Object msg in opt  )
					{
						errorString += String.Format( " - {0} \n", msg.ToString() );
					}
				}
			}

			return errorString;
		}
	}
}
