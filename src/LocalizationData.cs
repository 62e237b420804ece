/*
 * JSON shape for one localization file: a plain list of key/value items.
 */
using System;

[Serializable]
public class LocalizationData
{
    public LocalizationItem[] items;
}
