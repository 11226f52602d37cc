/*
 * Holds the fixed combine recipes as a map from each result item ID to its ingredient IDs, built
 * once in the static constructor. RecipeComplete checks whether a set of held IDs covers a recipe,
 * which Inventory.CheckItemCombine uses. FindRecipe and GetMissingRecipeItem work the other way,
 * from an ingredient to its recipe partners.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemRecipe
{
    public static Dictionary<string, string[]> recipes;

    static ItemRecipe()
    {
        Dictionary<string, string[]> dictionary = new Dictionary<string, string[]>();
        dictionary.Add(FrostFlameStanza.staticID, new string[2]
        {
            FireStanza.staticID,
            IceStanza.staticID
        });
        dictionary.Add(WanderersSet.staticID, new string[2]
        {
            WanderersDoll.staticID,
            WanderersFigurine.staticID
        });
        dictionary.Add(GradSet.staticID, new string[2]
        {
            GradBouquet.staticID,
            GradCap.staticID
        });
        dictionary.Add(MagicianSet.staticID, new string[2]
        {
            MagicianWand.staticID,
            MagicianHat.staticID
        });
        dictionary.Add(VampireSet.staticID, new string[2]
        {
            Vampiricism.staticID,
            HealOnCrit.staticID
        });
        dictionary.Add(MaxHealthUpRegen.staticID, new string[2]
        {
            MaxHPDownRegenAtLowHP.staticID,
            MaxHealthUpOnTakeDamage.staticID
        });
        dictionary.Add(UnicornMask.staticID, new string[2]
        {
            RainbowTrail.staticID,
            HorseMaskItem.staticID
        });
        dictionary.Add(ParrySet.staticID, new string[2]
        {
            ParryStun.staticID,
            ParryHeal.staticID
        });
        // Here one result, ParrySet, is itself an ingredient, so completing ParryTrio needs
        // ParrySet to be held already.
        dictionary.Add(ParryTrio.staticID, new string[2]
        {
            ParrySidestep.staticID,
            ParrySet.staticID
        });
        dictionary.Add(PerfectRoomLocatorItem.staticID, new string[4]
        {
            ExitRoomLocatorItem.staticID,
            ItemStoreLocatorItem.staticID,
            SkillStoreLocatorItem.staticID,
            MiscRoomLocatorItem.staticID
        });
        recipes = dictionary;
    }

    /// <summary>
    /// Searches the ingredient lists, not the keys, and returns the first recipe in dictionary
    /// enumeration order that contains givenID, or null.
    /// </summary>
    public static string[] FindRecipe(string givenID)
    {
        foreach (KeyValuePair<string, string[]> recipe in recipes)
        {
            int index = recipe.Value.Length - 1;
            while (index >= 0)
            {
                if (givenID != recipe.Value[index])
                {
                    index--;
                    continue;
                }
                return recipe.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// Walks the ingredients from last to first, skipping givenID. With getCursed set, the first
    /// cursed partner found is returned. Any other non-first ingredient is taken with probability
    /// 1/(n-1), and index 0 is returned whenever it is reached. For example, in a two-ingredient
    /// recipe the chance is 1/1, so the other ingredient is always chosen. In the four-ingredient
    /// recipe with givenID at index 3, indices 2 and 1 each get a one-in-three chance before
    /// falling back to index 0.
    /// </summary>
    public static string GetMissingRecipeItem(string givenID, bool getCursed)
    {
        string[] array = FindRecipe(givenID);
        if (array == null)
        {
            return string.Empty;
        }
        string text = string.Empty;
        for (int index = array.Length - 1; index >= 0; index--)
        {
            text = array[index];
            if (text == givenID)
            {
                continue;
            }
            if (getCursed && Item.IsCursedItem(text))
            {
                return text;
            }
            if (index != 0)
            {
                if (!(Random.value <= 1f / Mathf.Max(array.Length - 1, 1)))
                {
                    continue;
                }
            }
            return text;
        }
        return string.Empty;
    }

    public static bool RecipeExists(string itemID)
    {
        return recipes.ContainsKey(itemID);
    }

    /// <summary>
    /// Returns false for an unknown recipe ID; otherwise every ingredient must appear in items, and
    /// extra or duplicate entries make no difference.
    /// </summary>
    public static bool RecipeComplete(string recipeID, List<string> items)
    {
        if (!RecipeExists(recipeID))
        {
            return false;
        }
        string[] array = recipes[recipeID];
        int i = 0;
        int ingredientCount = array.Length;
        while (i < ingredientCount)
        {
            if (!items.Contains(array[i]))
            {
                return false;
            }
            i++;
        }
        return true;
    }
}
