/*
 * Calls the module's native helpers directly on memory the tests lay out by hand with AllocHGlobal
 * or stackalloc. It covers path trimming and prefix checks, bounded wide-string copies, CString
 * buffer growth, sharing and release, the in-place and heap forms of std strings, and a few small
 * conversions. Results are read back through Native, which treats a CString as a data pointer with
 * an int header just before the text. Each InlineData row is one input traced to the returned
 * flag, text or length.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

public unsafe class PathTests
{
	/// <summary>
	/// An object whose path CString sits at +12.
	/// </summary>
	private static PathObject* NewPathObject(string path)
	{
		// Bytes 8 to 23 are zeroed so the CString at +12 starts from a zero pointer before
		// StringConstruct runs. The first 8 bytes are left as allocated.
		byte* p = (byte*)Marshal.AllocHGlobal(24);
		*(long*)(p + 8) = *(long*)(p + 16) = 0;
		Module1.StringConstruct((CString*)(p + 12));
		Native.Assign((CString*)(p + 12), path);
		return (PathObject*)p;
	}

	/// <summary>
	/// "/a" keeps its root slash and becomes "/". A trailing slash is the last segment, so "/a/b/"
	/// loses only that slash. "ab" has no slash and becomes empty but still reports 1. "/" is left
	/// as it is and reports 0.
	/// </summary>
	[Theory]
	[InlineData("/a/b", "/a", 1)]
	[InlineData("/a", "/", 1)]
	[InlineData("/a/b/", "/a/b", 1)]
	[InlineData("ab", "", 1)]
	[InlineData("/", "/", 0)]
	public void RemoveLastSegmentCutsAtTheLastSlashAfterTheRoot(string path, string expected, int removed)
	{
		PathObject* p = NewPathObject(path);
		Assert.Equal(removed, Module1.PathRemoveLastSegment(p));
		Assert.Equal(expected, Native.Text((byte*)p + 12));
		// The stored length is checked as well as the text, so the cut must update both.
		Assert.Equal(expected.Length, Native.Length((byte*)p + 12));
	}

	/// <summary>
	/// Only a lone slash is root. The empty path is not.
	/// </summary>
	[Theory]
	[InlineData("/", 1)]
	[InlineData("/a", 0)]
	[InlineData("", 0)]
	public void IsRootOnlyForASingleSlash(string path, int root)
	{
		Assert.Equal(root, Module1.PathIsRoot(NewPathObject(path)));
	}

	[Fact]
	public void PathPrefixesNeedEveryCharacter()
	{
		// "\\?" lacks the last backslash, so it is no prefix. The UNC form passes both checks,
		// while the plain prefixed path passes only the general one. Null gives 0 for both.
		fixed (char* prefixed = @"\\?\C:\x", shorter = @"\\?", unc = @"\\?\UNC\server")
		{
			Assert.Equal(new[] { 1, 0, 0, 1 }, new[] { Module1.CxPathHasPrefix(prefixed), Module1.CxPathHasPrefix(shorter), Module1.CxPathHasPrefix(null), Module1.CxPathHasPrefix(unc) });
			Assert.Equal(new[] { 1, 0, 0 }, new[] { Module1.CxPathHasPrefixUnc(unc), Module1.CxPathHasPrefixUnc(prefixed), Module1.CxPathHasPrefixUnc(null) });
		}
	}
}

public unsafe class StringTests
{
	/// <summary>
	/// The destination holds 4 chars, so "abcdef" is cut to "abc" plus a terminator and returns the
	/// nonzero code. "ab" fits and returns 0.
	/// </summary>
	[Theory]
	[InlineData("abcdef", "abc", -2147024774)]
	[InlineData("ab", "ab", 0)]
	public void CopyTerminatesWithinTheDestination(string source, string expected, int result)
	{
		char* destination = stackalloc char[4];
		uint count;
		string text = source;
		fixed (char* pszSource = text)
		{
			Assert.Equal(result, Module1.StringCchCopyW(destination, 4, pszSource));
			Assert.Equal(expected, new string(destination));
			// The worker gets the same 4-char destination and reports through count how many
			// characters it copied: 3 or 2.
			Assert.Equal(result, Module1.StringCopyWorker(destination, 4, &count, pszSource, 2147483646));
		}
		Assert.Equal((uint)expected.Length, count);
	}

	[Fact]
	public void CopyRefusesAnOutOfRangeDestinationSize()
	{
		char* destination = stackalloc char[2];
		destination[0] = 'x';
		fixed (char* source = "ab")
		{
			// Size 0 fails without touching the destination. 2147483648 fails too, but it still
			// writes a terminator at destination[0].
			Assert.Equal(-2147024809, Module1.StringCchCopyW(destination, 0, source));
			Assert.Equal('x', destination[0]);
			Assert.Equal(-2147024809, Module1.StringCchCopyW(destination, 2147483648, source));
			Assert.Equal('\0', destination[0]);
		}
	}

	[Fact]
	public void PrepareWriteKeepsABigEnoughBufferAndGrowsByTheRule()
	{
		CString* s = Native.NewString("abc");
		// After preallocating 100, a request for 100 returns the same buffer. A request for 120
		// reallocates to 150, which is 100 plus half and covers 120. For 200 that growth would
		// fall short, so 200 itself is used.
		Module1.SimpleStringPreallocate((ag*)s, 100);
		char* buffer = *(char**)s;
		Assert.True(buffer == Module1.StringPrepareWrite((aw*)s, 100));
		Module1.StringPrepareWrite((aw*)s, 120);
		Assert.Equal(150, Native.Header(s, -8));
		Assert.Equal("abc", Native.Text(s));
		CString* t = Native.NewString("abc");
		Module1.SimpleStringPreallocate((ag*)t, 100);
		Module1.StringPrepareWrite((aw*)t, 200);
		Assert.Equal(200, Native.Header(t, -8));
	}

	[Fact]
	public void PrepareWriteGivesASharedBufferItsOwnCopy()
	{
		CString* s = Native.NewString("abc");
		CString* shared = Native.NewString("");
		// Assigning shares one buffer, so the reference count at -4 becomes 2.
		Module1.StringAssign(shared, s);
		Assert.Equal(2, Native.Header(s, -4));
		// PrepareWrite gives s its own buffer, and both counts drop back to 1. s keeps "abc" and
		// shared still has three characters, so Substring(3) is empty.
		Assert.True(Module1.StringPrepareWrite((aw*)s, 3) != *(char**)shared);
		Assert.Equal(new[] { 1, 1 }, new[] { Native.Header(s, -4), Native.Header(shared, -4) });
		Assert.Equal("abc", Native.Text(s) + Native.Text(shared).Substring(3));
	}

	[Fact]
	public void NegativeLengthAndOutOfMemoryRaise()
	{
		CString* s = Native.NewString("abc");
		// A negative length raises instead of returning.
		Assert.Throws<ArgumentException>(() => Module1.StringPrepareWrite((aw*)s, -1));
		Assert.Throws<OutOfMemoryException>(() => Module1.ThrowOutOfMemory());
	}

	[Theory]
	[InlineData(0U, 5)]
	[InlineData(1U, 2)]
	[InlineData(2U, 5)]
	public void BufferReleasesWithTheLengthChosenAtConstruction(uint flags, int length)
	{
		CString* s = Native.NewString("xyz");
		byte* buffer = stackalloc byte[3 * sizeof(void*)];
		// The text pointer sits in the second pointer-sized slot. Only flags 2 sets the length to
		// 5 at construction. On destruction flags 1 takes the length from the terminator written
		// at text[2], giving 2, while flags 0 and 2 use the 5 passed in.
		Module1.StringBufferConstruct((CStrBuf*)buffer, (aw*)s, 5, flags);
		char* text = *(char**)(buffer + sizeof(void*));
		Assert.Equal(flags == 2U ? 5 : 3, Native.Length(s));
		text[0] = 'a';
		text[1] = 'b';
		text[2] = '\0';
		Module1.StringBufferDestruct((CStrBuf*)buffer);
		Assert.Equal(length, Native.Length(s));
	}

	[Theory]
	[InlineData("abc", false)]
	[InlineData("0123456789012345678901234567890123456789", true)]
	[InlineData("", false)]
	public void StdStringHoldsShortTextInPlaceAndLongTextOnTheHeap(string text, bool onHeap)
	{
		// The 24-byte layout keeps the length at +16 and the capacity at +20. Text of up to 15
		// chars sits in place, but the 40-char text moves to the heap, whose pointer takes the
		// first slot. Destruction resets the layout to length 0 and capacity 15.
		byte* p = stackalloc byte[24];
		fixed (byte* ansi = Encoding.ASCII.GetBytes(text + "\0"))
		{
			Module1.StdStringConstruct((std.basic_string*)p, (sbyte*)ansi);
		}
		Assert.Equal(text.Length, *(int*)(p + 16));
		Assert.Equal(text, new string(onHeap ? *(sbyte**)p : (sbyte*)p));
		Module1.StdStringDestruct((std.basic_string*)p);
		Assert.Equal(new[] { 0, 15 }, new[] { *(int*)(p + 16), *(int*)(p + 20) });
	}
}

public unsafe class SmallHelperTests
{
	[Fact]
	public void GuidIsReadFieldByField()
	{
		Guid guid = Guid.NewGuid();
		// ToByteArray gives the native field layout, so the round trip checks each field's
		// conversion.
		fixed (byte* native = guid.ToByteArray())
		{
			Assert.Equal(guid, Module1.ToManagedGuid((_GUID*)native));
		}
	}

	[Fact]
	public void ErrorConditionsMatchOnValueAndCategory()
	{
		// Category pointers are 8 bytes here, so each condition gets 16 bytes.
		byte* categories = stackalloc byte[2];
		byte* a = stackalloc byte[16];
		byte* b = stackalloc byte[16];
		byte* c = stackalloc byte[16];
		// The default condition is written to the given output and that pointer is returned.
		// Conditions match only when both value and category address match, so categories+1 makes
		// c differ from a even with the same value 5.
		Assert.True(Module1.CategoryDefaultErrorCondition((std.error_category*)categories, (std.error_condition*)a, 5) == a);
		Module1.CategoryDefaultErrorCondition((std.error_category*)categories, (std.error_condition*)b, 5);
		Module1.CategoryDefaultErrorCondition((std.error_category*)(categories + 1), (std.error_condition*)c, 5);
		Assert.True(Module1.ErrorConditionEquals((std.error_condition*)a, (std.error_condition*)b));
		Assert.False(Module1.ErrorConditionEquals((std.error_condition*)a, (std.error_condition*)c));
		Assert.True(Module1.CategoryEquivalent((std.error_category*)categories, (std.error_code*)a, 5));
		Assert.False(Module1.CategoryEquivalent((std.error_category*)categories, (std.error_code*)a, 6));
		Assert.False(Module1.CategoryEquivalent((std.error_category*)categories, (std.error_code*)c, 5));
	}

	[Fact]
	public void ComPtrIsNotNullReadsThePointerAndRaisesForNonZero()
	{
		// The first int is a non-null pointer value and the second is zero. A first argument of 1
		// raises regardless of the pointer.
		int* pointer = stackalloc int[] { 5, 0 };
		Assert.True(Module1.ComPtrIsNotNull(0, (_com_ptr_t*)pointer));
		Assert.False(Module1.ComPtrIsNotNull(0, (_com_ptr_t*)(pointer + 1)));
		Assert.Throws<NullReferenceException>(() => Module1.ComPtrIsNotNull(1, (_com_ptr_t*)pointer));
	}

	[Fact]
	public void ResolvedMethodTokenRunsTheMethod()
	{
		int token = typeof(Module1).GetMethod("CxPathHasPrefix", BindingFlags.NonPublic | BindingFlags.Static).MetadataToken;
		// A method's metadata token, passed as a pointer, resolves to a callable function pointer
		// for that method.
		delegate*<char*, int> method = (delegate*<char*, int>)Module1.ResolveMethodPointer((delegate*<void*>)token);
		fixed (char* prefixed = @"\\?\x", plain = "x")
		{
			Assert.Equal(new[] { 1, 0 }, new[] { method(prefixed), method(plain) });
		}
	}

	[Fact]
	public void DllMainReasonIsValidUnlessZeroOrOne()
	{
		bool[] valid = new bool[4];
		// Only 0 and 1 count as invalid. uint.MaxValue and 2 are valid.
		uint[] reasons = { uint.MaxValue, 0, 1, 2 };
		for (int n = 0; n < reasons.Length; n++)
		{
			Module1.__native_dllmain_reason = reasons[n];
			valid[n] = Module1.IsDllMainReasonValid();
		}
		// The reason is reset to uint.MaxValue so the shared static is left valid.
		Module1.__native_dllmain_reason = uint.MaxValue;
		Assert.Equal(new[] { true, false, false, true }, valid);
	}
}
