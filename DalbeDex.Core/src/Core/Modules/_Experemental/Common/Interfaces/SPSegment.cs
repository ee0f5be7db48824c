namespace DalbeDex.Core.Modules._Experemental.Common.Interfaces
{
    /// <summary>
    /// A range of bytes; a class, so lists of segments are edited in place.
    /// </summary>
    public class SPSegment
    {
        public SPSegment()
        {
        }

        public SPSegment(int offset, int size)
        {
            Offset = offset;
            Size = size;
        }

        public int Offset { get; set; }
        public int Size { get; set; }
        public int Last => Offset + Size - 1;
    }
}
