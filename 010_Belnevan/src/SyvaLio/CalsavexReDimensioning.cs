using System;

namespace SyvaLio
{
    public static class CalsavexReDimensioning
    {
        /// <summary>
        /// Returns an array of NewLength. Old element i moves to i + rowOffset, and slots with no
        /// source get the default. Source {a,b}, length 4, offset 1 gives {d,a,b,d}. A negative
        /// offset drops leading elements.
        /// </summary>
        public static T[] N_ReDim<T>(this T[] Source, int NewLength, T DefaultNewElementsTo, int rowOffset)
        {
            // A zero or negative length returns Source itself unchanged, even when it is null.
            if (NewLength <= 0)
            {
                //we don't need to do anything.  The "Source" stays around.
                return Source;
            }

            T[] NewArray;
            if (Source == null)
            {
                // With no source, the offset is ignored and every slot gets the default.
                Source = new T[NewLength];
                for (int x = 0; x < NewLength; x++)
                {
                    Source[x] = DefaultNewElementsTo;
                }
                return Source;
            }

            NewArray = new T[NewLength];

            for (int x = 0; x < NewLength; x++)
            {
                int oldIndex = (x - rowOffset);
                NewArray[x] = (oldIndex >= 0) && (oldIndex < Source.Length) ? Source[oldIndex] : DefaultNewElementsTo;
            }

            return NewArray;
        }

        public static T[,] N_ReDim<T>(this T[,] Source, int Rows, int Cols, T DefaultNewElementsTo, int rowOffset)
        {
            // Any non-positive dimension returns Source as is, so callers may get null back.
            if ((Rows <= 0) || (Cols <= 0))
            {
                //we don't need to do anything.  We can't have a zero-dimensioned array obviously.
                return Source;
            }

            if (Source != null) //if the Source is null, go straight to the new array logic below.
            {
                int srcRows = Source.GetLength(0);
                int srcCols = Source.GetLength(1);

                // With the same shape and no offset, the same instance is returned.
                if (Rows == srcRows && Cols == srcCols && rowOffset == 0)
                {
                    //we don't need to do anything.  The "Source" stays around.
                    return Source;
                }
            }

            //we do the following when the Source is null or does not have the dimension requested.
            var Target = new T[Rows, Cols];
            // Only rows are shifted by rowOffset; columns keep their index. Reads outside the old
            // bounds give the default.
            Func<int, int, T> srcCoordToVal = Source == null //if the source is null, return the default value, otherwise, conditionally do the following:
               ? (Func<int, int, T>)((r, c) => DefaultNewElementsTo)
               : (r, c) => //if the old Source[row,col] coordinates are reachable at the Target[row+rowOffset,col], get it, otherwise, return the default value
                   r >= 0 && r < Source.GetLength(0) && c >= 0 && c < Source.GetLength(1) ? Source[r, c] : DefaultNewElementsTo;

            for (int row = 0; row < Target.GetLength(0); row++)
            {
                int oldIndexRow = row - rowOffset;
                for (int col = 0; col < Target.GetLength(1); col++)
                {
                    Target[row, col] = srcCoordToVal(oldIndexRow, col);
                }
            }
            return Target; //the new dimensioned array
        }
    }
}
