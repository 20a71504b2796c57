/*
 * Shows the material from mymaterials at the index of the shared selectionGame, set at start and
 * again on any frame where the value differs from the previous frame's value.
 */
using System;
using UnityEngine;

[Serializable]
public class SelectorMat : MonoBehaviour
{
	public Material[] mymaterials;
	int prevselectionGame;

	public virtual void Start()
	{
        ChangeMaterial();
	}
	

	public virtual void Update()
	{
		if (this.prevselectionGame != GUISettingss.selectionGame) this.ChangeMaterial();
        this.prevselectionGame = GUISettingss.selectionGame;
    }
	
	public virtual void ChangeMaterial()
	{
		MeshRenderer myobject = this.gameObject.GetComponent<MeshRenderer>();
		myobject.material = mymaterials[GUISettingss.selectionGame];
	}
}
