/*
 * Holds one pack of tower part prefabs plus a portal layout per slot, read in order through an
 * index. InitPack must run before anything else. ResetIterator, SetAt and SetPortalPosition refill
 * the pack, and GetNextPart then steps through it until it returns null.
 */
using UnityEngine;

public class TowerPartPack
{
    private PortalPosition portalPos = PortalPosition.Unset;
    private GameObject[] parts;
    private PortalPosition[] portals;
    /// <summary>
    /// -1 means no part has been taken yet; GetNextPart pre-increments.
    /// </summary>
    private int currentInd = -1;

    public void InitPack(int size)
    {
        parts = new GameObject[size];
        portals = new PortalPosition[size];
    }

    public void ResetIterator()
    {
        currentInd = -1;
    }

    public void SetAt(int ind, GameObject part)
    {
        parts[ind] = part;
    }

    public GameObject GetNextPart()
    {
        if (currentInd + 1 < parts.Length)
            return parts[++currentInd];
        return null;
    }

    public PortalPosition GetPortalPosition()
    {
        return portals[currentInd];
    }

    public void SetPortalPosition(PortalPosition portalPos)
    {
        this.portalPos = portalPos;
        var portalsInd1 = Random.Range(0, portals.Length);
        // Clearing first means layouts from a previous fill never carry over.
        for (var i = 0; i < portals.Length; i++)
            portals[i] = PortalPosition.Unset;

        switch (portalPos)
        {
            case PortalPosition.Left:
            case PortalPosition.Right:
                portals[portalsInd1] = portalPos;
                break;
            // Left goes in one random slot and Right in another random draw. Example: with size 3,
            // if both draws hit slot 1, that slot gets Both and the others stay Unset.
            case PortalPosition.Both:
                portals[portalsInd1] = PortalPosition.Left;
                var portalsInd2 = Random.Range(0, portals.Length);
                portals[portalsInd2] = portalsInd1 == portalsInd2 ? PortalPosition.Both : PortalPosition.Right;
                break;
        }
    }
}
