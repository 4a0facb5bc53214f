/*
 * Finds the water's PlanarReflection and WaterBase on the parent, or on itself when it has no
 * parent. It notifies both whenever a camera renders this tile.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
    /// <summary>
    /// ExecuteInEditMode lets Start and the render callback run in the editor, so water effects
    /// also show outside play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class WaterTile : MonoBehaviour {
        public PlanarReflection reflection;
        public WaterBase waterBase;
 
        public void Start ()
        {
            AcquireComponents();
        }
        
        void AcquireComponents()
        {
	        // References already set in the inspector are kept, and only missing ones are looked
	        // up.
	        if (!reflection)
	        {
	        	if (transform.parent)
		            reflection = transform.parent.GetComponent<PlanarReflection>();
		        else
		        	reflection = transform.GetComponent<PlanarReflection>();            
            }
            
	        if (!waterBase)
	        {
	        	if (transform.parent)
		            waterBase = transform.parent.GetComponent<WaterBase>();
		        else
		        	waterBase = transform.GetComponent<WaterBase>();            
            }            
        }
        
        public void OnWillRenderObject()
        {
        	if (reflection)
        		reflection.WaterTileBeingRendered(transform, Camera.current);
        	if (waterBase)
        		waterBase.WaterTileBeingRendered(transform, Camera.current);
        } 
    }
}
