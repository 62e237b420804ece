/*
 * One key/value pair, read by JsonUtility from a localization or credits JSON file.
 */
using System;

[Serializable]
public class LocalizationItem
{
    public string key;
    public string value;
}
