using System;

namespace [%<variable type="standard" name="namespace"/>%]
{
	public class [%<variable type="standard" name="filenamebase"/>%]
	{
		public [%<variable type="standard" name="filenamebase"/>%]()
		{
		}
	}
}
