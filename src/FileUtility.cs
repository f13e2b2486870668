using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
public static class FileUtility
{
    /// <summary>
    /// Date time suffix for file name
    /// </summary>
    public static string GetDateTimeSuffix() => System.DateTime.Now.ToString( "yyyy-MM-dd--HH-mm-ss" );

    /// <summary>
    /// Get files with extensions from folderPath.
    /// </summary>
    public static List<string> GetFilesWithExtension( string folderPath, params string[] allowedExtensions )
    {
        // Only the lowered file name is matched, so extensions must be lower case and include the
        // dot. No extensions returns every file, and only the top folder is read.
        return allowedExtensions.Length > 0 ?
            Directory.EnumerateFiles( folderPath )
            .Where( file => allowedExtensions.Any( file.ToLower().EndsWith ) )
            .ToList() :
            Directory.EnumerateFiles( folderPath ).ToList();
    }

    /// <summary>
    /// "photo.png" becomes "photo ({0}).png" before the index is filled in.
    /// </summary>
    private static string numberPattern = " ({0})";
    public static string NextAvailableFilename( string path )
    {
        // Short-cut if already available
        if ( !File.Exists( path ) )
            return path;

        // If path has extension then insert the number pattern just before the extension and return next filename
        if ( Path.HasExtension( path ) )
            return GetNextFileName( path.Insert( path.LastIndexOf( Path.GetExtension( path ) ), numberPattern ) );

        string GetNextFileName( string pattern )
        {
            string tmp = string.Format( pattern, 1 );
            if ( tmp == pattern )
                throw new System.ArgumentException( "The pattern must include an index place-holder", "pattern" );

            if ( !File.Exists( tmp ) )
                return tmp; // short-circuit if no matches

            int min = 1, max = 2; // min is inclusive, max is exclusive/untested

            // Doubles max until an index is free, then binary searches; with (1) to (5) taken it
            // probes 2, 4, 8, 6, 5 and returns "(6)". Numbering is assumed to have no gaps.
            while ( File.Exists( string.Format( pattern, max ) ) )
            {
                min = max;
                max *= 2;
            }

            while ( max != min + 1 )
            {
                int pivot = ( max + min ) / 2;
                if ( File.Exists( string.Format( pattern, pivot ) ) )
                    min = pivot;
                else
                    max = pivot;
            }

            return string.Format( pattern, max );
        }

        // Otherwise just append the pattern to the path and return next filename
        return GetNextFileName( path + numberPattern );
    }
}
