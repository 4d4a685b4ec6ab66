#pragma once

namespace [%<variable type="standard" name="namespace"/>%]
{
	class [%<variable type="standard" name="filenamebase"/>%]
	{
	public:
		[%<variable type="standard" name="filenamebase"/>%]()
		{
		}
	};
}
