/*
 * Drives a win-meter display by setting emission colors on bar and text materials. Bar cells light
 * up in proportion to progress, and one of five readout renderers shows the player count or the
 * win text. Blinking comes from a counter bumped every blinkTime seconds. Start disables the
 * component if any reference is missing. With useKeyboardControls on, held keys set playerCount,
 * and progress grows while exactly two are held.
 */
using UnityEngine;


public class KingsWinMeterMockup : MonoBehaviour {

	/// <summary>
	/// Range 0..1; above 0.9999 the win display takes over.
	/// </summary>
	public float progress = 0;
	public int playerCount;

	public Material[] barMaterials;
	public Material winBackground;
	public Color filledColor;
	public Color messageColor;
	public Color winColor;

	public Renderer winTextRenderer;
	public Renderer zeroTextRenderer;
	public Renderer oneTextRenderer;
	public Renderer twoTextRenderer;
	public Renderer moreTextRenderer;

	public float presenceIntensity = 0.4f;
	public float blinkTime = 0.25f;

	public AnimationCurve partialCellIntensity;


	private Color black;

	private bool disabled;

	public bool useKeyboardControls;

	private Renderer[] readoutRenderers;
	private Material winTextMaterial;

	private Material zeroTextMaterial;
	private Material oneTextMaterial;
	private Material twoTextMaterial;
	private Material moreTextMaterial;

	/// <summary>
	/// Increments once per blinkTime. Its parity drives fast blinks, and (count / 2) parity drives
	/// slower ones.
	/// </summary>
	private int blinkFrameCount;
	private float elapsed;


	private bool leftWasDown;
	private bool rightWasDown;



	private void Start () {

		if( barMaterials.Length < 1
			|| winBackground == null
			|| winTextRenderer == null
			|| zeroTextRenderer == null
			|| oneTextRenderer == null
			|| twoTextRenderer == null
			|| moreTextRenderer == null
		)
		{
			disabled = true;
			D.GameLog("Mockup WinMeter: Hook up all materials plox. Disabling for now -");
			return;
		}

		black = new Color( 0,0,0,1 );

		for( int i=0; i<barMaterials.Length; i++) {
			// Enables emission so the _EmissionColor values set later have an effect.
			barMaterials[ i ].EnableKeyword( "_EMISSION" );
		}


		// The order matters: indices 0–2 are player counts, 3 is "more" and 4 is win, and
		// setReadout and showProgressIntensy index by it.
		readoutRenderers = new Renderer[ 5 ];

		readoutRenderers[ 0 ] = zeroTextRenderer;
		readoutRenderers[ 1 ] = oneTextRenderer;
		readoutRenderers[ 2 ] = twoTextRenderer;
		readoutRenderers[ 3 ] = moreTextRenderer;
		readoutRenderers[ 4 ] = winTextRenderer;

		// Renderer.material returns a per-renderer material instance, so color changes don't
		// affect shared assets.
		winTextMaterial 	= winTextRenderer.material;
		zeroTextMaterial 	= zeroTextRenderer.material;
		oneTextMaterial 	= oneTextRenderer.material;
		twoTextMaterial 	= twoTextRenderer.material;
		moreTextMaterial 	= moreTextRenderer.material;

		winTextMaterial.EnableKeyword( "_EMISSION" );
		winTextMaterial.SetColor( "_EmissionColor", winColor );

		zeroTextMaterial.EnableKeyword( "_EMISSION" );
		zeroTextMaterial.SetColor( "_EmissionColor", messageColor );

		oneTextMaterial.EnableKeyword( "_EMISSION" );
		oneTextMaterial.SetColor( "_EmissionColor", messageColor );

		twoTextMaterial.EnableKeyword( "_EMISSION" );
		twoTextMaterial.SetColor( "_EmissionColor", messageColor );

		moreTextMaterial.EnableKeyword( "_EMISSION" );
		moreTextMaterial.SetColor( "_EmissionColor", messageColor );

		winBackground.EnableKeyword( "_EMISSION" );

		setReadout( 0 );

		resetScore();

		disabled = false;
	}

	private void resetScore() {
		progress = 0;
		winBackground.SetColor( "_emission", black );
	}


	private void Update () {

		if( disabled ) { return; }

		if( useKeyboardControls ) {
			handleKeyboard();
		}

		if( progress > 0.9999) {
			showWinBlinky();
		}
		else {
			showProgressIntensy();
		}

		elapsed += Time.deltaTime;
		if( elapsed >= blinkTime ) {
			blinkFrameCount++;
			// Subtracting instead of zeroing carries leftover time into the next blink step.
			elapsed -= blinkTime;
		}
	}



	private void handleKeyboard() {
		float time = Time.time;

		// Recomputed every frame from the held keys, from 0 to 4.
		playerCount = 0;

		if( Input.GetKey("r") )  resetScore();

		if( Input.GetKey("z") )  { playerCount++; }
		if( Input.GetKey("x") ) { playerCount++; }
		if( Input.GetKey("n") ) { playerCount++; }
		if( Input.GetKey("m") ) { playerCount++; }


		// At 0.1 per second, going from empty to full takes 10 seconds of holding exactly two
		// keys.
		if( playerCount == 2)  { progress += Time.deltaTime*0.1f; }

	}

	private void showWinBlinky() {

		setReadout( 4 );

		// Toggles each blink step, and the background and win text alternate opposite each other.
		bool flipMaterial = blinkFrameCount%2 >= 1;


		for( int i=0; i<barMaterials.Length; i++) {
			barMaterials[ i ].SetColor( "_EmissionColor", flipMaterial? filledColor : black );
		}


		flipMaterial = blinkFrameCount%2 >= 1;
		winBackground.SetColor( "_EmissionColor", flipMaterial? winColor : black );
		winTextMaterial.SetColor( "_EmissionColor", !flipMaterial? winColor : black );



	}

	private void showProgressIntensy() {

		// blinkHalf flips every two steps, half the rate of blinkFrame.
		bool blinkHalf = (blinkFrameCount/2)%2 >= 1;
		bool blinkFrame = blinkFrameCount%2 >= 1;

		// Counts 0–2 map straight to their readouts; three or more use the blinking "more"
		// readout.
		if( playerCount < 3 ) {
			setReadout( playerCount );
		}
		else {
			setReadout( 3 );
			moreTextMaterial.SetColor( "_EmissionColor", (blinkFrame)? messageColor : black );
		}
			
		winBackground.SetColor( "_EmissionColor", black );


		for( int i=0; i<barMaterials.Length; i++) {

			barMaterials[ i ].SetColor( "_Color", black);

			// Example: with 5 cells and progress 0.5, the value is 2.5 - i, so cells 0 and 1 are
			// full, cell 2 is 0.5 and cells 3–4 are 0.
			float cellProgress = Mathf.Clamp01( (barMaterials.Length * progress)-(i));



			if( cellProgress > 0.999f ) { // Cell Filled

				// With more than two players, filled cells blink at the slower rate.
				if( playerCount > 2 ) {

					barMaterials[ i ].SetColor( "_EmissionColor", blinkHalf? filledColor : black );
				}
				else {

					barMaterials[ i ].SetColor( "_EmissionColor", filledColor );
				}
			}
			else if( cellProgress > 0  && playerCount == 2 ){ // Partial Cell

				barMaterials[ i ].SetColor( "_EmissionColor", Color.Lerp( black, filledColor, partialCellIntensity.Evaluate( cellProgress ) ) );
			}
			else if( playerCount > 2 ) {

				barMaterials[ i ].SetColor( "_EmissionColor", black );
			}
			else { // Empty Cell

				barMaterials[ i ].SetColor( "_EmissionColor", black );
			}
		}
	}


	private void setReadout( int textIndex ) {

		// The fixed count of 5 matches readoutRenderers built in Start.
		for( int i = 0; i<5; i++ ) {

			if( i == textIndex ) {
				readoutRenderers[ i ].enabled = true;
			}
			else {
				readoutRenderers[ i ].enabled = false;
			}
		}
	}
}
