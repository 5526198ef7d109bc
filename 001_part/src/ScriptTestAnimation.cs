/*
 * Draws ten on-screen buttons on each GUI pass, and a click on one cross-fades the Animation
 * component on baseModel into one of the anim clips. Button positions and sizes are fractions of
 * the screen, so the layout scales with resolution. Button n takes its corner from pixelOffset[n]
 * and plays anim[n-1].
 */
using UnityEngine;

public class ScriptTestAnimation : MonoBehaviour {
	public GameObject baseModel; //模型
	/// <summary>
	/// The buttons use only the clip names, so each name must match an animation state on
	/// baseModel; at least ten entries are needed.
	/// </summary>
	public AnimationClip[]			anim;
	/// <summary>
	/// Index 0 is the width and height shared by every button, and indexes 1 to 10 are the top-left
	/// corners, so at least eleven entries are needed. For example, (0.1, 0.05) at 1920x1080 gives
	/// 192x54 pixel buttons.
	/// </summary>
	public   Vector2[]    pixelOffset;
	
	
	// Use this for initialization
	void Start () {
	}
	
	void OnGUI () {
		
		//idle
		if ( GUI.Button( new Rect(pixelOffset[1].x * Screen.width , pixelOffset[1].y * Screen.height , pixelOffset[0].x * Screen.width , pixelOffset[0].y * Screen.height  ) ,	"Idle") ) {
			// CrossFade blends from the current clip into the named one over the default fade
			// length instead of cutting to it.
			baseModel.animation.CrossFade( anim[0].name ) ;
		}
		
		if ( GUI.Button( new Rect(pixelOffset[2].x * Screen.width , pixelOffset[2].y * Screen.height , pixelOffset[0].x * Screen.width , pixelOffset[0].y * Screen.height  ) ,	"Idle2") ) {
			baseModel.animation.CrossFade( anim[1].name ) ;
		}
		
		if ( GUI.Button( new Rect(pixelOffset[3].x * Screen.width , pixelOffset[3].y * Screen.height , pixelOffset[0].x * Screen.width , pixelOffset[0].y * Screen.height  ) , 	"Idle3") ) {
			baseModel.animation.CrossFade( anim[2].name ) ;
		}
		
		if ( GUI.Button( new Rect(pixelOffset[4].x * Screen.width , pixelOffset[4].y * Screen.height , pixelOffset[0].x * Screen.width , pixelOffset[0].y * Screen.height  ) , 	"Walk") ) {
			baseModel.animation.CrossFade( anim[3].name ) ;
		}
		
		if ( GUI.Button( new Rect(pixelOffset[5].x * Screen.width , pixelOffset[5].y * Screen.height , pixelOffset[0].x * Screen.width , pixelOffset[0].y * Screen.height  ) , 	"Run") ) {
			baseModel.animation.CrossFade( anim[4].name ) ;  
		}
		
		if ( GUI.Button( new Rect(pixelOffset[6].x * Screen.width , pixelOffset[6].y * Screen.height , pixelOffset[0].x * Screen.width , pixelOffset[0].y * Screen.height  ) ,  		"AttackI") ) {
			baseModel.animation.CrossFade( anim[5].name ) ;
		}
		
		if ( GUI.Button( new Rect(pixelOffset[7].x * Screen.width , pixelOffset[7].y * Screen.height , pixelOffset[0].x * Screen.width , pixelOffset[0].y * Screen.height  ) ,  		"AttackII") ) {
			baseModel.animation.CrossFade( anim[6].name ) ;
		}
		
		if ( GUI.Button( new Rect(pixelOffset[8].x * Screen.width , pixelOffset[8].y * Screen.height , pixelOffset[0].x * Screen.width , pixelOffset[0].y * Screen.height  ) ,  		"Roar") ) {
			baseModel.animation.CrossFade( anim[7].name ) ;
		}
		
		
		if ( GUI.Button( new Rect(pixelOffset[9].x * Screen.width , pixelOffset[9].y * Screen.height , pixelOffset[0].x * Screen.width , pixelOffset[0].y * Screen.height  ) ,  		"TakeAttack") ) {
			baseModel.animation.CrossFade( anim[8].name ) ;
		}
		
		// This is the last button, and it reads pixelOffset[10] and anim[9], the highest indexes
		// the code uses.
		if ( GUI.Button( new Rect(pixelOffset[10].x * Screen.width , pixelOffset[10].y * Screen.height , pixelOffset[0].x * Screen.width , pixelOffset[0].y * Screen.height  ) , "Dead" ) ) {
			baseModel.animation.CrossFade( anim[9].name ) ;
		}
		
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
}
