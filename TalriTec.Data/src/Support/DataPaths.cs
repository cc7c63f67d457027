/*
 * Fixes the data and image folders as subfolders of the application's base directory.
 */
using System;
using System.IO;

namespace TalriTec.Data.Support;

public sealed class DataPaths
{
    public string DataDirectory { get; } = Path.Combine(AppContext.BaseDirectory, "Data");
    public string ImagesDirectory { get; } = Path.Combine(AppContext.BaseDirectory, "Images");
}
