/*
 * Compresses a byte array, or decompresses an LZMA stream, as coroutines that move the 7-Zip coder
 * forward one step per MoveNext, so the caller can spread the work over frames. Both directions
 * share progressCurrent and compressionCurrent, and the nested progress listeners overwrite these
 * fields whenever the coder reports sizes, so two jobs on one instance mix their readings. The
 * compressed layout is the 5 coder-property bytes, then an 8-byte little-endian size, then the
 * coded data, and decoding reads them back in that order. Results reach the caller through a
 * callback, along with the real time elapsed in seconds.
 */
using System;
using System.Collections;
using System.IO;
using SevenZip;
using SevenZip.Compression.LZMA;
using UnityEngine;

public class CompressionLZMA
{
    //需要每帧做一次运算的异步压缩/解压缩
    float progressCurrent;
    float compressionCurrent;

    //Properties
    public float ProgressCurrent
    { get { return progressCurrent; } }

    public float CompressionCurrent
    { get { return compressionCurrent; } }

    public CompressionLZMA()
    {
    }

    /*----------------------------压缩----------------------------*/
    //压缩一段字节序列
    public IEnumerator EncodeAsync(byte[] data, Action<byte[], float> onResult)
    {
        // Real time since startup is used so the reported duration includes the frames spent
        // between steps and is not affected by Time.timeScale.
        float time = Time.realtimeSinceStartup;
        // The dictionary is 2 MiB (1 << 21 = 2097152 bytes), and it also caps how much of the
        // training stream is used below.
        int dictionary = 1 << 21;
        string mf = "bt4";
        bool stdInMode = true;

        Stream inStream = new MemoryStream(data);

        MemoryStream trainStream = new MemoryStream();

        MemoryStream outStream = new MemoryStream();

        int posStateBits = 2;
        int litContextBits = 3; // for normal files
        int litPosBits = 0; // for normal files
        int algorithm = 2;
        int numFastBytes = 128;

        // With the end marker on, the decoder can find where the data ends without being told its
        // size.
        bool eos = true;

        CoderPropID[] propIDs = 
				{
					CoderPropID.DictionarySize,
					CoderPropID.PosStateBits,
					CoderPropID.LitContextBits,
					CoderPropID.LitPosBits,
					CoderPropID.Algorithm,
					CoderPropID.NumFastBytes,
					CoderPropID.MatchFinder,
					CoderPropID.EndMarker
				};

        object[] properties = {
					dictionary,
					posStateBits,
					litContextBits,
					litPosBits,
					algorithm,
					numFastBytes,
					mf,
					eos
				};

        Encoder encoder = new Encoder();
        encoder.SetCoderProperties(propIDs, properties);
        encoder.WriteCoderProperties(outStream);
        long fileSize = 0L;
        // Because eos and stdInMode are both true, fileSize is always -1 here, which the loop
        // below writes as eight 0xFF bytes, the LZMA form of an unknown size.
        if (eos || stdInMode)
        {
            fileSize = -1;
        }
        else
        {
            fileSize = inStream.Length;
        }

        // Writes the size lowest byte first, matching the loop in DecodeStreamAsync that rebuilds
        // outSize.
        for (int i = 0; i < 8; i++)
        {
            outStream.WriteByte((Byte)(fileSize >> (8 * i)));
        }

        // Chains the training bytes ahead of the input so the encoder reads them first. With the
        // empty trainStream created above, trainFileSize is 0, skipSize stays 0 and SetTrainSize
        // gets 0, so only the input bytes are coded.
        if (trainStream != null)
        {
            CDoubleStream doubleStream = new CDoubleStream();
            doubleStream.s1 = trainStream;
            doubleStream.s2 = inStream;
            doubleStream.fileIndex = 0;

            inStream = doubleStream;

            long trainFileSize = trainStream.Length;

            doubleStream.skipSize = 0;
            // Only the last dictionary-sized part of the training data is kept. For example, 3 MiB
            // of training data gives a skipSize of 1 MiB.
            if (trainFileSize > dictionary)
            {
                doubleStream.skipSize = trainFileSize - dictionary;
            }

            trainStream.Seek(doubleStream.skipSize, SeekOrigin.Begin);
            encoder.SetTrainSize((uint)(trainFileSize - doubleStream.skipSize));
        }

        // Each MoveNext advances the encoder one step, and yielding once per step lets a Unity
        // coroutine run the job over several frames.
        IEnumerator coroutine = encoder.CodeAsync(inStream, outStream, -1, -1, new EncodeProgressListener(data.Length, this));
        while (coroutine.MoveNext())
        {
            yield return true;
        }

        inStream.Close();
        trainStream.Close();

        // Copies the whole output, header included, into an array of exact size. The Seek back to
        // 0 is needed because writing left the position at the end.
        byte[] result = new byte[outStream.Length];
        outStream.Flush();
        outStream.Seek(0, SeekOrigin.Begin);
        outStream.Read(result, 0, result.Length);
        outStream.Close();

        onResult(result, Time.realtimeSinceStartup - time);
        yield break;
    }

    /*------------------------解压缩------------------------*/
    //解压缩一个Stream数据流，一般用于加载外部StreamingAssets
    public IEnumerator DecodeStreamAsync(MemoryStream inStream, Action<MemoryStream, float> onResult)
    {
        float time = Time.realtimeSinceStartup;

        MemoryStream trainStream = new MemoryStream();
        MemoryStream outStream = new MemoryStream();

        // The first five bytes are the coder properties that WriteCoderProperties wrote in
        // EncodeAsync.
        byte[] properties = new byte[5];
        if (inStream.Read(properties, 0, 5) != 5)
        {
            throw new Exception("input .lzma is too short");
        }

        Decoder decoder = new Decoder();
        decoder.SetDecoderProperties(properties);

        if (trainStream != null)
        {
            if (!decoder.Train(trainStream))
            {
                throw new Exception("can't train");
            }
        }

        long outSize = 0;
        // Rebuilds the 8-byte little-endian size. A stream made by EncodeAsync yields -1 here,
        // because all eight bytes are 0xFF.
        for (int i = 0; i < 8; i++)
        {
            int v = inStream.ReadByte();
            if (v < 0)
            {
                throw (new Exception("Can't Read 1"));
            }

            outSize |= ((long)(byte)v) << (8 * i);
        }

        // Everything after the 13 header bytes is treated as compressed data.
        long compressedSize = inStream.Length - inStream.Position;

        // The listener is given the full stream length, header included, so progress is measured
        // against the whole input.
        IEnumerator coroutine = decoder.CodeAsync(inStream, outStream, compressedSize, outSize, new DecodeProgressListener((int)inStream.Length, this));
        while (coroutine.MoveNext())
        {
            yield return true;
        }

        trainStream.Close();


        // outStream is handed over still open and positioned at its end, so the callback must seek
        // before reading it and is responsible for closing it.
        onResult(outStream, Time.realtimeSinceStartup - time);
        GC.Collect(0, GCCollectionMode.Optimized);
        yield break;
    }

    //解压缩一段字节序列，一般用于解压缩从加载到的AssetBundle
    public IEnumerator DecodeByteArrayAsync(byte[] data, Action<byte[], float> onResult)
    {
        MemoryStream inStream = new MemoryStream(data);
        // This callback runs only after the inner coroutine has finished decoding. It closes the
        // input and turns the output into an array of exact size before calling onResult.
        IEnumerator coroutine = DecodeStreamAsync(inStream, delegate(MemoryStream outStream, float time)
        {
            inStream.Close();
            inStream = null;

            byte[] result = new byte[outStream.Length];
            outStream.Flush();
            outStream.Seek(0, SeekOrigin.Begin);
            outStream.Read(result, 0, result.Length);
            outStream.Close();
            outStream = null;

            onResult(result, time);

            GC.Collect(0, GCCollectionMode.Optimized);
        });

        // Stepping the inner enumerator directly keeps the decoding inside this coroutine's
        // frames.
        while (coroutine.MoveNext())
        {
            yield return true;
        }

        yield break;
    }


    /*----------------------------内部类----------------------------*/
    //双Stream流
    class CDoubleStream : Stream
    {
        /// <summary>
        /// Read drains s1 until it returns 0, then switches to s2 through fileIndex. skipSize only
        /// changes the reported Length.
        /// </summary>
        public Stream s1;
        public Stream s2;
        public int fileIndex;
        public long skipSize;

        public override bool CanRead
        { get { return true; } }

        public override bool CanWrite
        { get { return false; } }

        public override bool CanSeek
        { get { return false; } }

        public override long Length
        { get { return s1.Length + s2.Length - skipSize; } }

        /// <summary>
        /// Position always reports 0 and ignores assignment, and CanSeek is false.
        /// </summary>
        public override long Position
        {
            get
            {
                return 0;
            }
            set { }
        }

        public override void Flush()
        {
        }

        /// <summary>
        /// Example: with 3 bytes in s1 and count 10, the first pass copies 3 bytes. The next s1
        /// read returns 0, so fileIndex becomes 1, and a single s2 read of up to 7 bytes follows
        /// before returning. From then on every call goes straight to s2, and a count of 0 returns
        /// 0 without reading.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int totalProcessedBytes = 0;
            while (count > 0)
            {
                if (fileIndex == 0)
                {
                    int processedBytes = s1.Read(buffer, offset, count);
                    offset += processedBytes;
                    count -= processedBytes;
                    totalProcessedBytes += processedBytes;

                    if (processedBytes == 0)
                    {
                        fileIndex++;
                    }
                }

                if (fileIndex == 1)
                {
                    totalProcessedBytes += s2.Read(buffer, offset, count);
                    return totalProcessedBytes;
                }
            }

            return totalProcessedBytes;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            UnityEngine.Debug.LogWarning("CDoubleStream.Write not implemented!");
        }


        public override long Seek(long offset, SeekOrigin origin)
        {
            UnityEngine.Debug.LogWarning("CDoubleStream.Seek not implemented!");
            return -1;
        }

        public override void SetLength(long value)
        {
            UnityEngine.Debug.LogWarning("CDoubleStream.SetLength not implemented!");
        }
    }

    //压缩进度量文件流 
    class EncodeProgressListener : SevenZip.ICodeProgress
    {
        int originalSize;
        CompressionLZMA owner;

        public EncodeProgressListener(int originalSize, CompressionLZMA owner)
        {
            this.originalSize = originalSize;
            this.owner = owner;
        }

        public void SetProgress(long inSize, long outSize)
        {
            // Progress is the fraction of input consumed, and compression is the share of space
            // saved. For example, reading 500 of 1000 bytes and producing 200 bytes gives 0.5 and
            // 0.6.
            owner.progressCurrent = ((float)inSize / (float)originalSize);
            owner.compressionCurrent = 1f - ((float)outSize / (float)inSize);
        }
    }

    //解压缩量文件流 
    class DecodeProgressListener : SevenZip.ICodeProgress
    {
        int originalSize;
        CompressionLZMA owner;


        public DecodeProgressListener(int originalSize, CompressionLZMA owner)
        {
            this.originalSize = originalSize;
            this.owner = owner;
        }

        public void SetProgress(long inSize, long outSize)
        {
            // Here originalSize is the compressed stream length. Compression is 1 - in/out, so 300
            // bytes read expanding to 1000 gives 0.7, the same figure the encoder reports for that
            // data.
            owner.progressCurrent = ((float)inSize / (float)originalSize);
            owner.compressionCurrent = 1f - ((float)inSize / (float)outSize);
        }
    }
}
