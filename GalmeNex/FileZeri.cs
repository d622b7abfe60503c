/*
 * Holds nine strings in Axis, all null until a caller assigns them.
 */
namespace GalmeNex
{
	public class FileZeri
	{
		public string[] Axis=new string[9];
		
		public FileZeri()
		{
		}
	}
}
