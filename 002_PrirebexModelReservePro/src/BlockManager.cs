using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model.Interface;

namespace Prirebex.Model.ReservePro
{
    internal static class BlockManager
    {
        /// <summary>
        /// A manager for the blocks of owner, handed back through manager so the owner can keep
        /// it in a read-only field.
        /// </summary>
        public static void BuildItWith<TOwner, TKey>(TOwner owner, out BlockManager<TOwner, TKey> manager)
        {
            manager = new BlockManager<TOwner, TKey>(owner);
        }
    }

    /// <summary>
    /// The blocks of a table, one per key: each is made on first use through its
    /// (owner, cell note container) constructor and kept; an inactive block is not handed out.
    /// </summary>
    internal class BlockManager<TOwner, TKey>
    {
        private readonly TOwner _owner;
        private readonly Dictionary<TKey, Entry> _entries = new Dictionary<TKey, Entry>();

        public BlockManager(TOwner owner)
        {
            _owner = owner;
        }

        public Configuration Configure(TKey key)
        {
            return new Configuration(this, key);
        }

        public Entry this[TKey key] => _entries[key];

        /// <summary>
        /// The block of exactly type TBlock when it is active, else null.
        /// </summary>
        public TBlock GetBlock<TBlock>() where TBlock : class
        {
            var entry = _entries.Values.FirstOrDefault(e => e.BlockType == typeof(TBlock));
            return entry != null && entry.IsActive ? (TBlock)entry.Block : null;
        }

        public IBlockProvider GetBlock(TKey key)
        {
            Entry entry;
            return _entries.TryGetValue(key, out entry) && entry.IsActive ? (IBlockProvider)entry.Block : null;
        }

        public void IfActiveThenDo<TBlock>(Action<TBlock> action) where TBlock : class
        {
            var block = GetBlock<TBlock>();
            if (block != null)
            {
                action(block);
            }
        }

        public class Configuration
        {
            private readonly BlockManager<TOwner, TKey> _manager;
            private readonly TKey _key;

            internal Configuration(BlockManager<TOwner, TKey> manager, TKey key)
            {
                _manager = manager;
                _key = key;
            }

            public void ToUse<TBlock>(bool isActive, Func<ICellNoteContainer> notes = null)
            {
                _manager._entries[_key] = new Entry(_manager._owner, typeof(TBlock), notes) { IsActive = isActive };
            }
        }

        public class Entry
        {
            private readonly TOwner _owner;
            private readonly Func<ICellNoteContainer> _notes;
            private object _block;

            internal Entry(TOwner owner, Type blockType, Func<ICellNoteContainer> notes)
            {
                _owner = owner;
                BlockType = blockType;
                _notes = notes;
            }

            public Type BlockType { get; }

            public bool IsActive { get; set; }

            internal object Block => _block ?? (_block = Activator.CreateInstance(BlockType, _owner, _notes?.Invoke()));
        }
    }
}
