/*
 * Names the manifest kinds; each name becomes part of a manifest key.
 */
using Newtonsoft.Json;
using System;

namespace IOGuide2.AutoUpdater.Common.Model
{
    enum ManifestType
    {
        File,
        Version,
        ReleaseNote,
    }
}
