/*
 * Holds a faction-by-faction table of CharacterRelation values in a ScriptableObject. It is loaded
 * from the Resources asset FractionMap, or created empty if that asset is missing. Unity does not
 * serialize two-dimensional arrays, so Save flattens the table row by row into
 * serializedFractionRelations. Load rebuilds the table in the same order the first time Instance
 * finds it missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FractionMap : ScriptableObject
{
    private static FractionMap instance;
    public CharacterRelation[,] fractionRelations;
    public List<CharacterRelation> serializedFractionRelations = new List<CharacterRelation>();

    public static FractionMap Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<FractionMap>("FractionMap");
            }

            if (instance == null)
            {
                instance = CreateInstance<FractionMap>();
            }

            if (instance.fractionRelations == null)
            {
                int factionLength = Enum.GetNames(typeof(CharacterFraction)).Length;

                instance.fractionRelations = new CharacterRelation[factionLength, factionLength];
                instance.Load();
            }
            return instance;
        }
    }

    /// <summary>
    /// Получить насколько A относится к B
    /// </summary>
    public CharacterRelation GetRelation(CharacterFraction a, CharacterFraction b)
    {
        // Stored as [target, holder]. SetRelation uses the same order, so reads and writes stay
        // consistent.
        return fractionRelations[(int)b, (int)a];
    }

    /// <summary>
    /// Установить насколько A относится к B
    /// </summary>
    public void SetRelation(CharacterFraction a, CharacterFraction b, CharacterRelation relation)
    {
        fractionRelations[(int)b, (int)a] = relation;
    }

    // Serialization //

    public void Save()
    {
        // Works on the static instance rather than on this object.
        instance.serializedFractionRelations.Clear();

        for (int x = 0; x < instance.fractionRelations.GetLength(0); x++)
        {
            for (int y = 0; y < instance.fractionRelations.GetLength(1); y++)
            {
                instance.serializedFractionRelations.Add(instance.fractionRelations[x, y]);
            }
        }
    }

    public void Load()
    {
        // A count that does not match the table leaves the table at its default elements and
        // replaces the list with an empty one. Example: 4 factions need 16 cells, so a list of 9
        // saved with 3 factions is discarded.
        if (instance.serializedFractionRelations == null ||
            instance.serializedFractionRelations.Count == 0 ||
            instance.serializedFractionRelations.Count != instance.fractionRelations.Length)
        {
            instance.serializedFractionRelations = new List<CharacterRelation>(instance.fractionRelations.Length);

            return;
        }

        int index = 0;
        for (int x = 0; x < instance.fractionRelations.GetLength(0); x++)
        {
            for (int y = 0; y < instance.fractionRelations.GetLength(1); y++)
            {
                instance.fractionRelations[x, y] = instance.serializedFractionRelations[index];
                index++;
            }
        }
    }
}
