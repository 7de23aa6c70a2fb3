/*
 * Gives every mechanic default behaviour: container level 0, popping allowed, nothing saved
 * implicitly, and empty toggle and shift/ctrl plus-minus hooks. It also adds a base class that
 * keeps the token a mechanic belongs to.
 */
using MeldeFen.Match3.Code.Token;

namespace MeldeFen.Match3.Code.Mechanic
{
    public class AbstractMechanic
    {
        public virtual int ContainerLevel()
        {
            return 0;
        }

        /// <summary>
        /// True lets the holder pop; PopMechanics ANDs these results.
        /// </summary>
        public virtual bool OnPop()
        {
            return true;
        }

        public virtual void ShiftToggle()
        {
        }

        public virtual string SaveThisMechanicArgsImplicitly()
        {
            return null;
        }

        public virtual void OnShiftPlus()
        {
        }

        public virtual void OnShiftMinus()
        {
        }

        public virtual void OnCtrlPlus()
        {
        }

        public virtual void OnCtrlMinus()
        {
        }
    }


    public abstract class AbstractTokenMechanic : AbstractMechanic
    {
        protected readonly AbstractToken Token;

        protected AbstractTokenMechanic(AbstractToken token)
        {
            Token = token;
        }

    }
}
