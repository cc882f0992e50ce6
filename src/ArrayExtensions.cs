/// <summary>
/// Arrays that grow by a copy. In the global namespace: its callers share no other namespace.
/// </summary>
public static class ArrayExtensions
{
	/// <summary>
	/// A new array holding the array's items and then item; the array itself is left as it was.
	/// </summary>
	public static T[] Add<T>(this T[] array, T item)
	{
		T[] added = new T[array.Length + 1];
		array.CopyTo(added, 0);
		added[array.Length] = item;
		return added;
	}
}
