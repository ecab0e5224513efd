using System.Text;

/// <summary>
/// Reuses one StringBuilder kept by the caller instead of allocating a new one for each use.
/// </summary>
public static class SharedStringBuilder
{
	/// <summary>
	/// Creates the builder with the given capacity if it is null; otherwise empties it. Either way the
	/// builder returned is the one now in the field, with no text.
	/// </summary>
	public static StringBuilder CreateIfNeededOrEmpty(ref StringBuilder builder, int capacity)
	{
		if (builder == null)
		{
			builder = new StringBuilder(capacity);
		}
		else
		{
			builder.Length = 0;
		}
		return builder;
	}
}
