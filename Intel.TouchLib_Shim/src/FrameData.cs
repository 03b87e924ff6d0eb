using System;

namespace Intel.TouchLib_Shim
{
    /// <summary>
    /// One panel frame as the engine sends it: a short value per cell, indexed [column, row],
    /// and a flag per row telling whether any cell of that row is non zero.
    /// </summary>
    public class FrameData
    {
        private int id;
        private int cols;
        private int rows;
        private short[] cells;
        private bool[] activeRows;

        public FrameData(int id, int cols, int rows)
        {
            this.id = id;
            this.cols = cols;
            this.rows = rows;
            cells = new short[cols * rows];
            activeRows = new bool[rows];
        }

        public short this[int col, int row]
        {
            get { return cells[row * cols + col]; }
            set { cells[row * cols + col] = value; }
        }

        public void SetActiveRow(int row, bool bActive)
        {
            activeRows[row] = bActive;
        }
    }
}
