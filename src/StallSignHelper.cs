/*
 * UpdateSigns labels each TextMesh in array order with the upper-cased iLoc.T("Tier") text and its
 * tier number, starting at 1. When UserHorseManager's horse for that tier is an adult, its
 * upper-cased name goes on the line above.
 */
using System;
using UnityEngine;


public class StallSignHelper : MonoBehaviour
{
    public TextMesh[] TextMeshes;

    public void UpdateSigns()
    {
        int tier = 1;

        foreach(TextMesh t in TextMeshes)
        {
            string text = string.Empty;

            Horse foal = UserHorseManager.GetHorseByTier(tier);
            if(foal.lifeStage == Horse.LifeStage.ADULT)
            {
                text = foal.name.ToUpper() + "\n";
            }
            text += (iLoc.T("Tier").ToUpper() + " " + tier);


            t.text = text;
            tier++;
        }
    }
}
