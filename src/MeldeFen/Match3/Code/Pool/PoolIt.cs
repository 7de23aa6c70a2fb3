/*
 * Attribute allowed only on fields; it carries an integer Preload setting.
 */
using System;

namespace MeldeFen.Match3.Code.Pool
{
    [AttributeUsage(AttributeTargets.Field)]
    public class PoolIt : Attribute
    {
        public int Preload { get; set; }
    }
}
