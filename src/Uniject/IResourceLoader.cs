/*
 * Declares a loader that opens a text file by path as a TextReader.
 */
using System.IO;

namespace Uniject {

	public interface IResourceLoader 
	{
		TextReader openTextFile(string path);
	}
}
