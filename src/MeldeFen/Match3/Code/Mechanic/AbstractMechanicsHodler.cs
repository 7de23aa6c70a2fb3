/*
 * Keeps the mechanics attached to a board object, keyed by name. A mechanic is created through
 * MECH.GetByKey on first request and then cached. The int indexer reads and writes int-valued
 * mechanics, and GetArgs and LoadMechanicsArgs move the mechanics' settings to and from one
 * JsonArgs. PopMechanics and ClearMechanics act on all cached mechanics at once.
 */
using System.Collections.Generic;
using System.Linq;
using MeldeFen.Match3.Code.Mechanic.IntMechanic;
using Gamelogic.Extensions;
using JetBrains.Annotations;
using UnityEngine;

namespace MeldeFen.Match3.Code.Mechanic
{
    using Assets.Scripts.Json;

    public abstract class AbstractMechanicsHodler : MonoBehaviour
    {
        protected readonly Dictionary<string, IMechanic> _mechanics = new Dictionary<string, IMechanic>();
        private M3Core _core;

        /// <summary>
        /// Resolved from the M3Core singleton on first use and then cached.
        /// </summary>
        public M3Core Core
        {
            get
            {
                if (_core == null)
                {
                    _core = Singleton<M3Core>.Instance;
                }
                return _core;
            }
        }

        /// <summary>
        /// Reading never creates a mechanic and gives 0 for a missing key or a mechanic that is not
        /// an IIntMechanic; writing first creates a missing mechanic through MECH.GetByKey.
        /// </summary>
        public int this[[NotNull] string key]
        {
            get
            {
                if (_mechanics.Count == 0)
                {
                    return 0;
                }
                IMechanic mechanic;
                _mechanics.TryGetValue(key, out mechanic);
                var intMechanic = mechanic as IIntMechanic;
                return intMechanic?.IntValue ?? 0;
            }
            set
            {
                IMechanic mechanic;
                _mechanics.TryGetValue(key, out mechanic);
                var intMechanic = mechanic as IIntMechanic;
                if (intMechanic == null)
                {
                    intMechanic = MECH.GetByKey(key, this) as IIntMechanic;
                    AddMechanic(key, intMechanic);
                }
                if (intMechanic != null)
                {
                    intMechanic.IntValue = value;
                }
            }
        }

        /// <summary>
        /// Returns the cached mechanic for key, or creates, caches and returns a new one.
        /// </summary>
        [NotNull]
        public IMechanic GetMechanic([NotNull] string key)
        {
            IMechanic m;
            _mechanics.TryGetValue(key, out m);
            if (m != null)
            {
                return m;
            }
            m = MECH.GetByKey(key, this);
            AddMechanic(key, m);
            return m;
        }

        private void AddMechanic(string key, IMechanic m)
        {
            _mechanics[key] = m;
        }

        /// <summary>
        /// Like GetMechanic, but never creates a mechanic; null when key is not cached.
        /// </summary>
        [CanBeNull]
        public IMechanic TryGetMechanic([NotNull] string key)
        {
            IMechanic m;
            _mechanics.TryGetValue(key, out m);
            return m;
        }

        /// <summary>
        /// First cached mechanic of type T that enumeration yields; First throws when none is
        /// cached.
        /// </summary>
        [NotNull]
        public T GetMechanic<T>()
        {
            return _mechanics.Values.OfType<T>().First();
        }

        /// <summary>
        /// The mechanic under key, created on first request like GetMechanic(key), as T.
        /// </summary>
        [NotNull]
        public T GetMechanic<T>([NotNull] string key)
        {
            return (T) GetMechanic(key);
        }

        /// <summary>
        /// Tells every mechanic that its holder is popped. All of them are asked, and the holder
        /// may go only if none of them keeps it.
        /// </summary>
        public bool PopMechanics()
        {
            var result = true;
            // Iterates over a copy so the dictionary may change during OnPop; &= does not
            // short-circuit, so OnPop runs on every mechanic.
            foreach (var mechanic in _mechanics.Values.ToList())
            {
                result &= mechanic.OnPop();
            }
            return result;
        }

        /// <summary>
        /// Loads every mechanic that args name, in mechArgs or in the mechanics list, creating the
        /// missing ones.
        /// </summary>
        protected void LoadMechanicsArgs([NotNull] JsonArgs args)
        {
            // Union drops duplicate keys, so a mechanic named in both places loads once.
            var keys = args.mechanics == null ? args.mechArgs.Keys.ToList() : args.mechArgs.Keys.Union(args.mechanics).ToList();
            foreach (var key in keys)
            {
                GetMechanic(key).LoadArgs(args);
            }
        }

        public bool ContainsMechanic(string key)
        {
            return _mechanics.ContainsKey(key);
        }

        /// <summary>
        /// Each mechanic is cleared before the dictionary forgets it.
        /// </summary>
        protected void ClearMechanics()
        {
            foreach (var pair in _mechanics)
            {
                pair.Value.Clear();
            }
            _mechanics.Clear();
        }

        public bool HasMoreThanOneMechanic => _mechanics.Count > 1;

        /// <summary>
        /// Every mechanic writes into one shared JsonArgs. A mechanic that returns a type name from
        /// SaveThisMechanicArgsImplicitly is also listed in mechanics, so loading finds it even
        /// without args of its own.
        /// </summary>
        public virtual JsonArgs GetArgs()
        {
            var result = new JsonArgs();
            foreach (var mech in _mechanics.Values)
            {
                var mtype = mech.SaveThisMechanicArgsImplicitly();
                if (!string.IsNullOrEmpty(mtype))
                {
                    result.mechanics.Add(mtype);
                }
                mech.SetArgs(result);
            }
            return result;
        }

        /// <summary>
        /// Null when no mechanic saved anything.
        /// </summary>
        protected JsonArgs GetArgsNullable()
        {
            var args = GetArgs();
            return args.IsTotallyEmpty() ? null : args;
        }
    }
}
