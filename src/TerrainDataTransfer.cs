/*
 * Receives a string through a network remote call and writes it to the log.
 */
using System;
using UnityEngine;

[Serializable]
public class TerrainDataTransfer : MonoBehaviour
{
    [RPC]
    public virtual void ApplyTerrainInfo(string str)
    {
        Debug.Log( str ); 
    }
}
