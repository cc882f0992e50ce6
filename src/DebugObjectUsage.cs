/*
 * Reports memory held by loaded Unity objects, either as per-type listings or as the change
 * between two snapshots across scene loads. GetMemorySnapshot groups each object whose hide flags
 * are not excluded under a "type / name" key, counting instances and summing Profiler runtime
 * sizes. MarkSnapshot stores one as the baseline, and PrintSnapshotDifference compares a fresh
 * snapshot against it. When the debug-memory flag and a development build are both set, Awake
 * subscribes to game-start loading events, so the second load marks the baseline and each later
 * load prints what grew. OutputTotalUsage instead lists individual objects per type, largest
 * first, in log entries of ten.
 */
using GalvoNor;
using Frantics;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Profiling;
using System.Text;
using LansaRex.Build;
using Frantics.Core;

public class DebugObjectUsage : BaseGameObject {

	/// <summary>
	/// The first Awake claims this, and any later copy destroys its own GameObject.
	/// </summary>
	private static DebugObjectUsage m_Instance = null;

	/// <summary>
	/// Static, so the load count is shared by every instance and is not reset when a duplicate is
	/// destroyed.
	/// </summary>
	static int countsLoaded = 0;

	/// <summary>
	/// Baseline for differences; while null, every current entry is reported as added.
	/// </summary>
	private Dictionary<string, Usage> previousSnapshot = null;

	/// <summary>
	/// Objects are skipped only when their hideFlags equal exactly this mask, hideFlagMask1 or
	/// HideAndDontSave; an object with a subset of these flags is still counted.
	/// </summary>
	private HideFlags hideFlagMask = HideFlags.DontSaveInBuild | HideFlags.DontUnloadUnusedAsset | HideFlags.HideAndDontSave | HideFlags.HideInInspector;
	private HideFlags hideFlagMask1 = HideFlags.HideInHierarchy | HideFlags.DontSaveInEditor | HideFlags.NotEditable | HideFlags.DontUnloadUnusedAsset;

	/// <summary>
	/// Aggregate for one "type / name" key: Count instances and TotalSize in bytes.
	/// </summary>
	public class Usage
	{
		public string TypeName;
		public string Name;
		public int Count;
		public long TotalSize;
	}

	public static DebugObjectUsage Instance { get { return m_Instance; } }

    protected override void Awake()
	{
		base.Awake();

		if( null != m_Instance && m_Instance != this ) {
			GameObject.Destroy( this.gameObject );
			return;
		}
		m_Instance = this;
		if( Frantics.FranticsSettings.FlowConfig.DebugMemoryIssues && RuntimeBuildSettings.RuntimeInstance.IsDevelopment )
			KNEvents.Instance.AddListener<Frantics.Core.SceneLoader.OnGameStartedLoading>( OnGameStartedLoading );
	}

	/// <summary>
	/// The first load is ignored and the second marks the baseline. Each later load compares
	/// against that same baseline, which is never refreshed, so growth accumulates across loads.
	/// </summary>
	void OnGameStartedLoading( SceneLoader.OnGameStartedLoading e ) {
		countsLoaded++;
		if( countsLoaded == 2 ) {
			MarkSnapshot();
		}
		else if( countsLoaded > 2 ) {
			PrintSnapshotDifference();
		}
	}
       
	public void OutputTotalUsage(bool unloadUnusedAssets = false)
	{
		if (unloadUnusedAssets)
			Resources.UnloadUnusedAssets();

		// Total requested sample.
	    OutputObjectUsageByType<UnityEngine.Object>();

		// Additional request for texture memory.
	    OutputObjectUsageByType<Texture>( false );
		// Textures above are listed in full; these types, like the overall Object listing, stop
		// after 100 entries each.
		OutputObjectUsageByType<AudioClip>();
		OutputObjectUsageByType<Mesh>();
		OutputObjectUsageByType<Material>();
		OutputObjectUsageByType<GameObject>();
		OutputObjectUsageByType<Component>();

	}

	[ContextMenu( "Print difference" )]
	public void PrintSnapshotDifference()
	{
		Dictionary<string, Usage> currentSnapshot = GetMemorySnapshot<Object>();
		PrintMemorySnaphotDifference( previousSnapshot, currentSnapshot );
	}

	[ContextMenu( "Mark reference usage" )]
	public void MarkSnapshot() {
		D.CoreLog( "Marking memory snapshot" );
		previousSnapshot = GetMemorySnapshot<Object>();
	}

	/// <summary>
	/// Only new keys or keys whose count rose are listed, with current figures rather than the
	/// change. For example, "Mesh / Rock" going from 3 to 5 prints 5 and the full current size.
	/// Removed or shrunk entries are not printed.
	/// </summary>
	public void PrintMemorySnaphotDifference( Dictionary<string, Usage> previous, Dictionary<string, Usage> current ) {
		if( null == current ) {
			D.CoreError( "Current snapshot not defined!" );
			return;
		}
		if( null == previous )
			previous = new Dictionary<string, Usage>();

		var addedObjects = current.Where( kv => !previous.ContainsKey( kv.Key ) || previous[ kv.Key ].Count < kv.Value.Count ).OrderByDescending( kv => kv.Value.Count ).ToList();
		D.CoreLog( "Objects in memory added:\n" + GetStringFromPairs( addedObjects ) );	
	}

	/// <summary>
	/// One tab-separated line per pair: count, key, then total size with thousands separators.
	/// </summary>
	private string GetStringFromPairs( List<KeyValuePair<string, Usage>> pairs ) {
		var sb = new StringBuilder();
		for( int i = 0, l = pairs.Count; i < l; i++ ) {
			sb.AppendFormat( "{0}\t {1}\t {2:n0}\n", pairs[ i ].Value.Count, pairs[ i ].Key, pairs[ i ].Value.TotalSize );
		}
		return sb.ToString();
	}

    public Dictionary<string, Usage> GetMemorySnapshot<T>() where T : Object {
		Dictionary<string, Usage> dictUsage = new Dictionary<string , Usage>();
		var assets = Resources.FindObjectsOfTypeAll<T>();
		var assetCount = 0;
		var memTotal = (long)0;

		for (var i = 0; i < assets.Length; ++i)
			{
			var asset = assets[i];

			if( asset.hideFlags == HideFlags.HideAndDontSave || 
				asset.hideFlags == hideFlagMask || 
				asset.hideFlags == hideFlagMask1 )
				continue;

			assetCount++;
			var memSize = Profiler.GetRuntimeMemorySizeLong(asset);
			memTotal += memSize;

			// The key uses the runtime type rather than T, so same-named objects of different
			// types stay separate while same-named objects of one type merge.
			string assetName = asset.GetType().ToString() + " / " + asset.name;

			Usage usage;
			if( dictUsage.ContainsKey( assetName ) )
				usage = dictUsage[ assetName ];
			else {
				usage = new Usage();
				usage.Name = assetName;
				usage.TypeName = asset.GetType().ToString();
				dictUsage[ assetName ] = usage;
			}
			
			usage.Count++;
			usage.TotalSize += memSize;
			}

		string memoryUsedFormatted = string.Format( "{0:n0}", memTotal );

		D.CoreLog( "Total " + typeof( T ).ToString() +" Loaded = " + assetCount + ". Total memory used on " + typeof( T ).ToString() + " = " + memoryUsedFormatted );
		return dictUsage;
		}
		
	/// <summary>
	/// Keys on the object itself, so unlike the snapshot, same-named objects remain separate
	/// entries.
	/// </summary>
	private void OutputObjectUsageByType<T>(bool limitOutputToFirst100 = true) where T : Object
	{

		var dictOrderedByMemory = new Dictionary<T, long>();
		var assets = Resources.FindObjectsOfTypeAll<T>();

		int assetCount = 0;
		long memTotal = 0;
		for(int i = 0; i < assets.Length; ++i)
		{
			if( assets[i].hideFlags == HideFlags.HideAndDontSave || 
				assets[i].hideFlags == hideFlagMask || 
				assets[i].hideFlags == hideFlagMask1 )
				continue;
			
			// Dictionary.Add throws on a repeated key, so an object seen twice is skipped.
			if (dictOrderedByMemory.ContainsKey(assets[i]))
				continue;

			assetCount++;
			var memSize = Profiler.GetRuntimeMemorySizeLong(assets[i]);
			memTotal += memSize;
			dictOrderedByMemory.Add (assets [i], memSize);
		}
				
		//Split up each 10 items into separate log entries
		List<string> debugLogLines = new List<string>();

		// Seeds entry 0, so an empty result still logs one blank entry.
		debugLogLines.Add(string.Empty);

		int count = 0;
		foreach(var kvp in dictOrderedByMemory.OrderByDescending(o => o.Value))
		{				
			// Truncation gives the entry index: items 0–9 go to entry 0 and 10–19 to entry 1, so
			// item 23 goes to entry 2.
			int listIndex = (int)(count / 10.0f);

			if (debugLogLines.Count <= listIndex)
				debugLogLines.Add (string.Empty);

			string memUsage = string.Format("{0:n0}", kvp.Value);
			debugLogLines [listIndex] += "#" + count.ToString () + ": " + kvp.Key.name + " - Mem Usage: " + memUsage + "\n";

			count++;
			// With the limit, at most 10 entries are built, while the totals logged below still
			// cover every object.
			if (count >= 100 && limitOutputToFirst100)
				break;
		}

		string memoryUsedFormatted = string.Format("{0:n0}", memTotal);

		D.CoreLog( "Total " + typeof(T).ToString() +" Loaded = " + assetCount +"\nTotal memory used on " + typeof(T).ToString() + " = " + memoryUsedFormatted + "\n");

		for (int i = 0; i < debugLogLines.Count; i++)
		{
			D.CoreLog(debugLogLines[i] + "\n");
		}
	}
}
