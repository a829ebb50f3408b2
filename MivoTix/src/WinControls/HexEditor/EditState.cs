/*
 * Records one edit for undo and redo: the start position, the bytes before and after, and, for
 * block edits, a column count and selection mode. The single-byte constructor wraps both bytes in
 * one-element arrays and fills in zero columns with line selection, so every record has the same
 * shape whichever constructor built it.
 */
namespace MivoTix.WinControls.HexEditor
{
	class EditState
 
	{
		//------------ constructor -------------//
		
        #region constructor
		public EditState() 
		{
			
		}

		public EditState(int position, byte oldByte, byte newByte)
			: this(position, new byte[] { oldByte }, new byte[] { newByte }, 0, SelectionMode.Lines)
		{
		}

		/// <summary>
		/// Both arrays are stored by reference, not copied, so later writes to them by the caller
		/// change the recorded state.
		/// </summary>
		public EditState(int position, byte[] oldBytes, byte[] newBytes, int columns, SelectionMode selectMode)
		{
			this.position = position;
			this.oldBytes = oldBytes;
			this.newBytes = newBytes;
			this.columns = columns;
			this.selectMode = selectMode;
		}
		#endregion


        #region Accessor methods
		public byte[] OldBytes 
		{
			get { return oldBytes; }
		} 

		public byte[] NewBytes
		{
			get { return newBytes; }
		}
		
		public int Position 
		{
			get { return position; }
		}

		public int Columns
		{
			get { return columns; }
			set { columns = value; }
		}

        public SelectionMode SelectMode
        {
            get { return selectMode; }
            set { selectMode = value; }
        }
        #endregion



        #region variables
		private int position;
		private int columns;
        private SelectionMode selectMode;
		private byte[] oldBytes;
		private byte[] newBytes;
        #endregion

    }
}
