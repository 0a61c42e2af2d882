/*
 * Flag values that select how TRL data loads. Default equals Synchronous.
 */
using System;

namespace Quest.Toad.TrlLoading.Enums
{
    [Flags]
    public enum EnumTrlLoadingModes
    { 
        None            = 0
        , Synchronous   = 1
        , Background    = 2

        , Default       = Synchronous
    }
}
