/*
 * Two print modes; FixedSize and Growhorizontal are aliases with identical values.
 */
using System;

namespace ImageManage.Index
{
    public enum PrintMode
    {
        Fixed,
        Variable,
        FixedSize = Fixed,
        Growhorizontal = Variable
    }
}
