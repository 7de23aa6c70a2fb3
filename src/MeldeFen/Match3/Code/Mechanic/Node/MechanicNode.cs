/*
 * When the mechanic loads, reflection walks the concrete node's public fields and passes each
 * PoolIt field's current value and its Preload to AddRecycleBin. Subclasses therefore only declare
 * and tag their fields, and those fields must already be assigned by then.
 */
using System;
using System.Linq;
using System.Reflection;
using MeldeFen.Match3.Code.Pool;

namespace MeldeFen.Match3.Code.Mechanic.Node
{
    public class MechanicNode<T> : AbstractMechanicNode<T>
        where T : AbstractMechanicBehaviour
    {
        protected override void OnMechanicLoaded()
        {
            foreach (
                var fieldInfo in
                    GetType().GetFields().Where(f => f.IsPublic))
            {
                if (!Attribute.IsDefined(fieldInfo, typeof (PoolIt)))
                    continue;

                var attributes = fieldInfo.GetCustomAttributes(typeof (PoolIt), false);
                var poolIt = (PoolIt) attributes[0];
                AddRecycleBin(fieldInfo.GetValue(this), poolIt.Preload);
            }
        }
    }
}
