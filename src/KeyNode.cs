/*
 * Serializable record for one node: its index, selection flag, name, position, per-side indent,
 * tilting and surrounding values with their change and default copies, soft-selection settings, an
 * optional Transform, many per-side Array collections and several state flags. Its one behavior
 * copies the current tilting into the change fields.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class KeyNode {

    public int num = 0;
    public bool selected =  false;
    public string name;

    public Vector3 position;

    public float leftIndent = 0;
    public float rightIndent = 0;

    public float leftTilting = 0;
    public float leftTiltingChange = 0;
    public float rightTilting = 0;
    public float rightTiltingChange = 0;

    public float leftSurrounding = 0;
    public float defaultLeftSurrounding = 0;
    public float rightSurrounding = 0;
    public float defaultRightSurrounding = 0;

  // Soft Selection stuff
    public string selectionTarget = "position";

    public bool  softSelection = false;
    public float softSelDistance = 0;
    public float softSelectionPerc = 0;
    /// <summary>
    /// Every Array field is set to its own empty UnityScript Array per instance, so none starts out
    /// null and instances never share a collection.
    /// </summary>
    public Array softArray = new Array();

    public Transform @object;

    public Array leftIntervalArray = new Array();
    public Array rightIntervalArray = new Array();
    public Array leftRoadArray = new Array();
    public Array leftRoadTempArray = new Array();
    public Array leftRoadIndentArray = new Array();

    public Array rightRoadArray = new Array();
    public Array rightRoadTempArray = new Array();
    public Array rightRoadIndentArray = new Array();

    public Array leftSurfaceRoadArray = new Array();
    public Array rightSurfaceRoadArray = new Array();

    public Array leftSurroundingArray = new Array();
    public Array rightSurroundingArray = new Array();
    
    public Array rightSurroundingNodeArray = new Array();
    public Array leftSurroundingNodeArray = new Array();
    
    public Array pointsArray = new Array();
    public Array verticeDirArray = new Array();

    public bool deformTerrain = false;

    public bool paramChanged = false;
    public bool paramAction = false;
    public bool renderFlag = true;
    public bool distHeightsFlag = false;
    
    /// <summary>
    /// Afterwards each tilting change field equals its side's current tilting; the tilting values
    /// themselves are not touched.
    /// </summary>
    public virtual void  ResetTiltingChange () {
     rightTiltingChange = rightTilting;
     leftTiltingChange = leftTilting;
    }
    
}
