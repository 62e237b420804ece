/*
 * Serializable JSON shape for a credits file: job-name key/value items plus an array of
 * special-thanks names.
 */
using System;

[Serializable]
public class CreditsLocalizationData
{
    public LocalizationItem[] items;
    public string[] specialThanks;
}
