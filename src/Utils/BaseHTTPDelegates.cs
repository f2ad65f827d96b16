/*
 * Defines two enums choosing the form of posted data and of results.
 */
using System;

namespace NorriTia.Utils
{
    public enum PostDataType
    {
        String,
        Byte,
        FilePath
    }
    public enum ResultType
    {
        String,
        Byte
    }
}
