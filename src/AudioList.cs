/*
 * Gives the partial class AudioList a public parameterless constructor with an empty body.
 */
using UnityEngine;

public partial class AudioList
{
	public AudioList()
	{
	}
}
