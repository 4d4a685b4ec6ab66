' Template for an empty public class with a parameterless constructor, filled from the namespace
' and filenamebase variables.
Namespace [%<variable type="standard" name="namespace"/>%]
	Public Class [%<variable type="standard" name="filenamebase"/>%]
		Public Sub New()
		End Sub
	End Class
End Namespace
