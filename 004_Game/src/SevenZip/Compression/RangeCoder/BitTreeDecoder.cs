/*
 * Decodes fixed-width symbols one bit at a time through a binary tree of adaptive bit models,
 * choosing each next node by the bit just decoded. Models holds 2^NumBitLevels entries with the
 * root at index 1, and Init resets indices 1 through 2^NumBitLevels - 1, which is every node a
 * walk can reach, so index 0 is never used. Decode reads the most significant bit first and
 * ReverseDecode the least significant first. The static ReverseDecode walks a tree stored at an
 * offset in a shared array.
 */
namespace SevenZip.Compression.RangeCoder
{
    internal struct BitTreeDecoder
    {
        private BitDecoder[] Models;
        private int NumBitLevels;

        public BitTreeDecoder(int numBitLevels)
        {
            NumBitLevels = numBitLevels;
            Models = new BitDecoder[1 << numBitLevels];
        }

        public void Init()
        {
            for (uint modelIndex = 1; modelIndex < (1 << NumBitLevels); modelIndex++)
            {
                Models[modelIndex].Init();
            }
        }

        public uint Decode(Decoder rangeDecoder)
        {
            uint modelIndex = 1;
            for (int level = NumBitLevels; level > 0; level--)
            {
                // Example with NumBitLevels 3 and bits 1, 0, 1: modelIndex goes 1, 3, 6, 13, and
                // subtracting 8 gives 5.
                modelIndex = (modelIndex << 1) + Models[modelIndex].Decode(rangeDecoder);
            }
            return modelIndex - ((uint)1 << NumBitLevels);
        }

        public uint ReverseDecode(Decoder rangeDecoder)
        {
            uint modelIndex = 1;
            uint symbol = 0;
            for (int bitIndex = 0; bitIndex < NumBitLevels; bitIndex++)
            {
                uint bit = Models[modelIndex].Decode(rangeDecoder);
                modelIndex <<= 1;
                modelIndex += bit;
                // Example with bits 1, 1, 0: modelIndex goes 1, 3, 7, 14 while symbol collects 1 |
                // 2 = 3, with each bit placed at its own position.
                symbol |= bit << bitIndex;
            }
            return symbol;
        }

        /// <summary>
        /// The same walk as the instance ReverseDecode, but on a tree whose root sits at
        /// Models[startIndex + 1], so several trees can share one array. startIndex + modelIndex
        /// must stay within the array.
        /// </summary>
        public static uint ReverseDecode(BitDecoder[] Models, uint startIndex, Decoder rangeDecoder, int NumBitLevels)
        {
            uint modelIndex = 1;
            uint symbol = 0;
            for (int bitIndex = 0; bitIndex < NumBitLevels; bitIndex++)
            {
                uint bit = Models[startIndex + modelIndex].Decode(rangeDecoder);
                modelIndex <<= 1;
                modelIndex += bit;
                symbol |= bit << bitIndex;
            }
            return symbol;
        }
    }
}
