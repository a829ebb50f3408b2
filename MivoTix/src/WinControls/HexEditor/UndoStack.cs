/*
 * Bounded undo and redo history of EditState records, kept in two ArrayLists used as stacks. Add
 * pushes onto the undo list, dropping the oldest entry once Capacity is reached, and empties the
 * redo list. Undo moves the newest undo entry onto redo and Redo moves it back, each returning
 * null when its list is empty. Add, Undo, Redo, Clear and the CanUndo and CanRedo checks all lock
 * the instance.
 */
using System.Collections;

namespace MivoTix.WinControls.HexEditor
{
	class UndoStack
	{

        #region constructors
		public UndoStack() : this(512)
		{

		}

        public UndoStack(int size)
        {
            capacity = size;
            // Capacity only presizes the lists here; the bound itself is applied in Add.
            undoBuf = new System.Collections.ArrayList(capacity);
            redoBuf = new System.Collections.ArrayList(capacity);

            // Initialize both buffers
            Clear();  
        }
        #endregion


        #region methods
        /// <summary>
        /// Clear out both buffers
        /// </summary>
        public void Clear()
        {
            lock(this)
            {
                undoBuf.Clear();
                redoBuf.Clear();
            }
        }


        public void Add(EditState a)
        {
            lock(this)
            {
                // Example: at Capacity 512 with 512 entries, index 0 is dropped before the new
                // record goes in, keeping 512. If Count already exceeds a lowered Capacity, each
                // Add removes one entry and adds one, so the count stays where it is.
                if (undoBuf.Count >= Capacity)
                    undoBuf.RemoveAt(0);

                undoBuf.Add(a);

                // Remove the contents of the redo buffer, as
                // it has been unwound.
                redoBuf.Clear();

            }
        }


        public EditState Undo()
        {
            object theObject = null; 
            
            lock(this)
            {

                int last = undoBuf.Count-1;

                if (last >= 0)
                {
                    theObject = undoBuf[last];

                    // The same object moves across, so a later Redo returns exactly the record
                    // that was undone.
                    redoBuf.Add(theObject);
                    undoBuf.RemoveAt(last);                    
                    
                }
            }
            // Casting null yields null, so callers must check the result when the history is
            // empty.
            return (EditState)theObject;
        }


        public EditState Redo()
        {
            object theObject = null;

            lock(this)
            {
                int last = redoBuf.Count-1;

                if (last >= 0)
                {
                    theObject = redoBuf[last];

                    // Unlike Add, this skips the capacity check and leaves the rest of the redo
                    // list intact, so several Redo calls in a row replay in reverse order of
                    // undoing.
                    undoBuf.Add(theObject);
                    redoBuf.RemoveAt(last);
                }
            }

            return (EditState)theObject;
        }
        #endregion



        #region Accessor methods
        public bool CanUndo 
        {
            get
            {
                // The value is read under the lock but may be out of date by the time the caller
                // acts on it.
                bool res = false;
                lock(this)
                {
                    res = undoBuf.Count > 0;
                }
                return res;
            }
        }


        public bool CanRedo 
        {
            get
            {
                bool res = false;
                lock(this)
                {
                    res = redoBuf.Count > 0;
                }
                return res;
            }
        }

        public int Capacity
        {
            get { return capacity; }
            // Not locked and not applied to existing entries; the new bound takes effect on the
            // next Add.
            set { capacity = value; }
        }
        #endregion



        private const int DEFAULT_SIZE = 512;
        private System.Collections.ArrayList undoBuf;
        private System.Collections.ArrayList redoBuf;
        private int capacity;

	}
}
