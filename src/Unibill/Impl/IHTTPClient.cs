/*
 * Declares an HTTP client that posts any number of parameters to a URL.
 */
using Uniject;

namespace Unibill.Impl
{
	public interface IHTTPClient
	{
		void doPost(string url, params PostParameter[] parameters);
	}
}
