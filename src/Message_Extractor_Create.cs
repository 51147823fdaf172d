/*
 * Packs the save records of several extractors into one serializable network message and later
 * applies them back to live extractors. The constructor asks each non-null extractor for its
 * record through GetSave and keeps only non-null results, so the stored array can be shorter than
 * the input. RestoreExtractors pairs each stored record with the live extractor that has the same
 * object index and lets that extractor restore itself from it. Records with no matching live
 * extractor are skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// This networking message is used to send *Initial* state of the extractors
// When making a save file, this message is also created with the current extractors.
// Note: it can contain the data of 1 or more extractors
[Serializable]
public class Message_Extractor_Create : Message_NetworkBehaviour {

    public RGD_Extractor[] rgdExtractors;

    public Message_Extractor_Create(Messages type, MonoBehaviour_Network behaviour, Placeable_Extractor[] extractors) : base(type, behaviour) {
        
        if (extractors != null) {
            List<RGD_Extractor> rgdExtractorsList = new List<RGD_Extractor>();
            for (int i = 0; i < extractors.Length; i++) {
                Placeable_Extractor extractor = extractors[i];
                if (extractor != null) {
                    RGD_Extractor rgdExtractor = extractor.GetSave();
                    if (rgdExtractor != null) {
                        rgdExtractorsList.Add(rgdExtractor);
                    }
                }
            }

            // If extractors is null, rgdExtractors stays null instead of empty; RestoreExtractors
            // returns early in both cases.
            this.rgdExtractors = rgdExtractorsList.ToArray();
        }
        
    }

    public void RestoreExtractors(Placeable_Extractor[] extractors) {

        if (extractors == null || extractors.ContainsItems() == false)
            return;
        
        if (this.rgdExtractors == null || rgdExtractors.ContainsItems() == false)
            return;

        foreach (RGD_Extractor rgdExtractor in this.rgdExtractors) {

            if (rgdExtractor != null) {
                Placeable_Extractor extractor = GetExtractorFromObjectIndex(extractors, rgdExtractor.objectIndex);
                if (extractor != null) {
                    extractor.RestoreExtractor(rgdExtractor);
                }
            }
        }
    }

    /// <summary>
    /// Linear scan that returns the first extractor whose ObjectIndex equals objectIndex, or null
    /// when none does.
    /// </summary>
    private Placeable_Extractor GetExtractorFromObjectIndex(Placeable_Extractor[] extractors, uint objectIndex) {
        for (int i = 0; i < extractors.Length; i++) {
            if (extractors[i].ObjectIndex == objectIndex) {
                return extractors[i];
            }
        }
        return null;
    }
}
