/*
 * Trims the text and splits it on ';', parses each part with Conversion.Parse against the enum-set
 * table, and collects the results in order. A null or empty input throws ArgumentNullException.
 */
using System;
using System.Collections.Generic;

using Common.SolmetorParam.EnumEntries;
using Common.SolmetorParam.OptionCollections;

using IOGuide2.Core.Models;

namespace IOGuide2.Core.Utilities;

public static class ConversionUtility
{
    public static ConversionCollection Parse(string value, Dictionary<string, IEnumSet> enumSetTable)
    {
        if (string.IsNullOrEmpty(value)) throw new ArgumentNullException(nameof(value));

        // Empty segments, such as the one after a trailing ';', are handed to Conversion.Parse
        // unchanged.
        string[] splitted = value.Trim().Split(';');

        ConversionCollection conversionCollection = [];
        foreach (var x in splitted)
        {
            conversionCollection.Add(Conversion.Parse(x, enumSetTable));
        }

        return conversionCollection;
    }
}
