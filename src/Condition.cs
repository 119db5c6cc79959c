/*
 * Stores named boolean flags in two parallel lists, where index i of Cd_Name pairs with index i of
 * Cd_Value.
 */
using System;
using System.Collections.Generic;
public class Condition
{
    public List<string> Cd_Name;
    public List<Boolean> Cd_Value;

    public Condition()
    {
        Cd_Name = new List<string>();
        Cd_Value = new List<bool>();
    }


    /// <summary>
    /// A name that was never set reads as false, the same as a flag set to false.
    /// </summary>
    public bool this[string ConditionName]
    {
        get
        {
            for (int i = 0; i < Cd_Name.Count; i++)
            {
                if (Cd_Name[i] == ConditionName)
                {
                    return Cd_Value[i];
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Overwrites the first entry with this name, or appends a new pair, so each name appears once.
    /// </summary>
    public void SetCondition(string conditionName, bool conditionValue)
    {
        for (int i = 0; i < Cd_Name.Count; i++)
        {
            if (Cd_Name[i] == conditionName)
            {
                Cd_Value[i] = conditionValue;
                return;
            }
        }

        Cd_Name.Add(conditionName);
        Cd_Value.Add(conditionValue);
    }

    public void Clear()
    {
        Cd_Name.Clear();
        Cd_Value.Clear();
    }
}
