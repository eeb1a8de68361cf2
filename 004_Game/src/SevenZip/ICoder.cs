/*
 * Declares the compression contracts. There is a property-ID enum, a coder that reads one stream
 * and writes another while reporting sizes through ICodeProgress, and interfaces that set or write
 * coder properties. The LZ namespace adds an input-window stream and a match finder built on it.
 */
using System;
using System.IO;

namespace SevenZip
{
	/// <summary>
	/// Identifiers of the coder settings.
	/// </summary>
	public enum CoderPropID
	{
		/// <summary>
		/// Values are implicit, running from DefaultProp at 0 to EndMarker at 14, so reordering
		/// members changes them.
		/// </summary>
		DefaultProp,
		DictionarySize,
		UsedMemorySize,
		Order,
		BlockSize,
		PosStateBits,
		LitContextBits,
		LitPosBits,
		NumFastBytes,
		MatchFinder,
		MatchFinderCycles,
		NumPasses,
		Algorithm,
		NumThreads,
		EndMarker
	}

	/// <summary>
	/// Receives the progress of a coding run.
	/// </summary>
	public interface ICodeProgress
	{
		void SetProgress(Int64 inSize, Int64 outSize);
	}

	/// <summary>
	/// Encodes or decodes one stream into another.
	/// </summary>
	public interface ICoder
	{
		void Code(Stream inStream, Stream outStream, Int64 inSize, Int64 outSize, ICodeProgress progress);
	}

	public interface ISetCoderProperties
	{
		void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
	}

	public interface ISetDecoderProperties
	{
		void SetDecoderProperties(byte[] properties);
	}

	public interface IWriteCoderProperties
	{
		void WriteCoderProperties(Stream outStream);
	}
}

namespace SevenZip.Compression.LZ
{
	/// <summary>
	/// These interfaces have no access modifier, so they are internal and visible only inside their
	/// own assembly.
	/// </summary>
	interface IInWindowStream
	{
		void SetStream(Stream inStream);
		void Init();
		void ReleaseStream();
		Byte GetIndexByte(Int32 index);
		UInt32 GetMatchLen(Int32 index, UInt32 distance, UInt32 limit);
		UInt32 GetNumAvailableBytes();
	}

	/// <summary>
	/// Because IMatchFinder extends IInWindowStream, every match finder must also provide all of
	/// the window-stream members.
	/// </summary>
	interface IMatchFinder : IInWindowStream
	{
		void Create(UInt32 historySize, UInt32 keepAddBufferBefore, UInt32 matchMaxLen, UInt32 keepAddBufferAfter);
		UInt32 GetMatches(UInt32[] distances);
		void Skip(UInt32 num);
	}
}
