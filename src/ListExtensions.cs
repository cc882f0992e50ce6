using System.Collections.Generic;

/// <summary>
/// Random picks and shuffles on lists, arrays, sequences and stacks, using the engine's seedable Random so runs repeat.
/// In the global namespace: its callers share no other namespace.
/// </summary>
public static class ListExtensions
{
	/// <summary>
	/// A random element; the default value for an empty collection.
	/// </summary>
	public static T Random<T>(this IEnumerable<T> source)
	{
		IList<T> list = source as IList<T>;
		if (list == null)
		{
			list = new List<T>(source);
		}

		if (list.Count == 0)
		{
			return default(T);
		}
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Shuffles the list in place (Fisher-Yates).
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T swap = list[i];
			list[i] = list[j];
			list[j] = swap;
		}
	}

	/// <summary>
	/// Shuffles the stack's items and pops one: a random item is taken out and the rest stay in
	/// a new random order.
	/// </summary>
	public static T ShuffleStackAndPop<T>(this Stack<T> stack)
	{
		T[] items = stack.ToArray();
		items.Shuffle();

		stack.Clear();
		for (int i = 0; i < items.Length; i++)
		{
			stack.Push(items[i]);
		}
		return stack.Pop();
	}
}
