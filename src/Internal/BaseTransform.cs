/*
 * Wraps native BaseTransformClass memory in SafeHandle types, where the ownership flag decides
 * whether disposal frees anything. BaseTransformClassOwnedHandle allocates a single struct with
 * GLib's allocator and frees it with GLib. BaseTransformClassArrayOwnedHandle packs copies of
 * several classes into one block from Marshal.AllocHGlobal and frees it with FreeHGlobal, so each
 * block must go back to the allocator that made it. The private-data handles only carry a pointer,
 * and their copy operations throw NotSupportedException. Handles of one family compare equal when
 * they wrap the same native address, whatever their ownership.
 */
namespace GstBase.Internal;

using GLib;
using GLib.Internal;
using GObject;
using GObject.Internal;
using GstBase;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

/// <include file="Documentation/Internal/BaseTransform.xml" path="doc/member[@name='BaseTransformClass.BaseTransformClassArrayOwnedHandle']/*" />
public class BaseTransformClassArrayOwnedHandle : BaseTransformClassArrayHandle
{
    /// <summary>
    /// Private, so Create is the only way to get an instance; ownsHandle true makes SafeHandle call
    /// ReleaseHandle on dispose or finalization.
    /// </summary>
    private BaseTransformClassArrayOwnedHandle(nint ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <include file="Documentation/Internal/BaseTransform.xml" path="doc/member[@name='BaseTransformClass.Create']/*" />
    public static BaseTransformClassArrayOwnedHandle Create(GstBase.BaseTransformClass[] data)
    {
        // Marshal.SizeOf follows the StructLayout Size given on BaseTransformClassData, so the
        // block is that size times the count, and three classes fill three back-to-back slots.
        var dataSize = Marshal.SizeOf<BaseTransformClassData>();
#pragma warning disable CA1416
        // AllocHGlobal memory starts uninitialised, and the loop below overwrites every slot; an
        // empty input array requests zero bytes.
        var handle = Marshal.AllocHGlobal(dataSize * data.Length);
#pragma warning restore CA1416
        var current = handle;
        for (var i = 0; i < data.Length; i++)
        {
#pragma warning disable CA1416
            // Reads each element's native class struct through its handle and writes it into the
            // current slot; false tells the marshaller not to destroy anything already at the
            // destination, which holds no earlier structure.
            Marshal.StructureToPtr(Marshal.PtrToStructure<BaseTransformClassData>(data[i].Handle.DangerousGetHandle()), current, false);
            // Steps one struct width, so element i starts at handle + i * dataSize.
            current += dataSize;
#pragma warning restore CA1416
        }
        // The block now belongs to the handle, and only its ReleaseHandle frees it.
        return new BaseTransformClassArrayOwnedHandle(handle);
    }
    /// <inheritdoc/>

    protected override bool ReleaseHandle()
    {
#pragma warning disable CA1416
        // Pairs with AllocHGlobal in Create; GLib Free would be the wrong release for this block.
        Marshal.FreeHGlobal(this.handle);
#pragma warning restore CA1416
        return true;
    }
}

/// <include file="Documentation/Internal/BaseTransform.xml" path="doc/member[@name='BaseTransform.BaseTransformHandle']/*" />
public class BaseTransformHandle : Gst.Internal.ElementHandle
{
    /// <summary>Initializes a new instance of the <see cref="BaseTransformHandle" /> class.</summary>
    /// <param name="handle">Native handle.</param>
    /// <param name="ownsHandle">Whether the handle is owned. If set to <c>false</c>, the handle won't be disposed explicitly by this wrapper</param>
    public BaseTransformHandle(nint handle, bool ownsHandle) : base(handle, ownsHandle)
    {
    }
}

/// <include file="Documentation/Internal/BaseTransform.xml" path="doc/member[@name='BaseTransformPrivate.BaseTransformPrivateHandle']/*" />
public class BaseTransformPrivate
{
}

/// <include file="Documentation/Internal/BaseTransform.xml" path="doc/member[@name='BaseTransformPrivate.BaseTransformPrivateHandle']/*" />
public abstract class BaseTransformPrivateHandle : SafeHandle
{
    /// <inheritdoc/>
    public sealed override bool IsInvalid => handle == nint.Zero;

    /// <inheritdoc/>
    protected BaseTransformPrivateHandle(bool ownsHandle) : base(nint.Zero, ownsHandle)
    {
    }

    /// <inheritdoc cref="GetOwnedCopy{T}"/>
    public BaseTransformPrivateOwnedHandle OwnedCopy()
    {
        throw new NotSupportedException("Can't create a copy of this handle");
    }

    /// <inheritdoc cref="GetUnownedCopy{T}"/>
    public BaseTransformPrivateUnownedHandle UnownedCopy()
    {
        throw new NotSupportedException("Can't create a copy of this handle");
    }

    /// <inheritdoc/>
    public bool Equals(BaseTransformPrivateHandle? other)
    {
        // A null argument is never equal, even when this handle is invalid.
        if (other is null)
            return false;

        // Reference identity short-circuits the address comparison.
        if (other == this)
            return true;

        // Compares raw addresses only, so an owned and an unowned wrapper over one pointer count
        // as equal.
        return handle.Equals(other.handle);
    }

    /// <inheritdoc/>
    public override bool Equals(object? obj)
    {
        if (obj == this)
            return true;

        return obj is BaseTransformPrivateHandle other && Equals(other);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        // Hashes the address so that handles which are equal under Equals also share a hash code.
        return handle.GetHashCode();
    }
}

/// <include file="Documentation/Internal/BaseTransform.xml" path="doc/member[@name='BaseTransformPrivate.BaseTransformPrivateHandle']/*" />
public class BaseTransformPrivateUnownedHandle : BaseTransformPrivateHandle
{
    /// <summary>
    /// Lazily created shared instance holding a zero pointer; NullHandle hands the same object to
    /// every caller.
    /// </summary>
    private static BaseTransformPrivateUnownedHandle? nullHandle;

    /// <include file="Documentation/Internal/BaseTransform.xml" path="doc/member[@name='BaseTransformPrivate.BaseTransformPrivate.NullHandle']/*" />
    public static BaseTransformPrivateUnownedHandle NullHandle => nullHandle ?? (nullHandle = new BaseTransformPrivateUnownedHandle());

    /// <summary>
    /// Leaves the pointer at zero, so IsInvalid reports true.
    /// </summary>
    internal BaseTransformPrivateUnownedHandle() : base(false)
    {
    }

    /// <include file="Documentation/Internal/BaseTransform.xml" path="doc/member[@name='BaseTransformPrivate.BaseTransformPrivate.BaseTransformPrivateUnownedHandle.#ctor']/*" />
    public BaseTransformPrivateUnownedHandle(nint ptr) : base(false)
    {
        SetHandle(ptr);
    }

    /// <inheritdoc/>
    protected sealed override bool ReleaseHandle()
    {
        // We don't free unowned handles
        throw new System.Exception("UnownedHandle must not be freed");
    }
}

/// <include file="Documentation/Internal/BaseTransform.xml" path="doc/member[@name='BaseTransformPrivate.BaseTransformPrivateHandle']/*" />
public class BaseTransformPrivateOwnedHandle : BaseTransformPrivateHandle
{
    internal BaseTransformPrivateOwnedHandle() : base(true)
    {
    }

    /// <include file="Documentation/Internal/BaseTransform.xml" path="doc/member[@name='BaseTransformPrivate.BaseTransformPrivate.BaseTransformPrivateOwnedHandle.#ctor']/*" />
    public BaseTransformPrivateOwnedHandle(nint ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Always throws, so an owned private handle can only come from the pointer constructor.
    /// </summary>
    public static BaseTransformPrivateOwnedHandle FromUnowned(nint ptr)
    {
        throw new NotSupportedException("Can't create a copy of this handle");
    }

    /// <inheritdoc/>
    protected sealed override bool ReleaseHandle()
    {
        // We can't release owned handles
        throw new System.NotSupportedException("Can't free this handle");
    }
}

/// <include file="Documentation/Internal/BaseTransform.xml" path="doc/member[@name='BaseTransformClass.BaseTransformClassData']/*" />
[StructLayout(LayoutKind.Sequential, Size = 816)]
public struct BaseTransformClassData
{
}

/// <include file="Documentation/Internal/BaseTransform.xml" path="doc/member[@name='BaseTransformClass.BaseTransformClassHandle']/*" />
public abstract class BaseTransformClassHandle : SafeHandle
{
    /// <inheritdoc/>
    public sealed override bool IsInvalid => handle == nint.Zero;

    /// <inheritdoc/>
    protected BaseTransformClassHandle(bool ownsHandle) : base(nint.Zero, ownsHandle)
    {
    }

    /// <inheritdoc/>
    public bool Equals(BaseTransformClassHandle? other)
    {
        if (other is null)
            return false;

        if (other == this)
            return true;

        return handle.Equals(other.handle);
    }

    /// <inheritdoc/>
    public override bool Equals(object? obj)
    {
        if (obj == this)
            return true;

        return obj is BaseTransformClassHandle other && Equals(other);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        return handle.GetHashCode();
    }
}

/// <include file="Documentation/Internal/BaseTransform.xml" path="doc/member[@name='BaseTransformClass.BaseTransformClassHandle']/*" />
public class BaseTransformClassOwnedHandle : BaseTransformClassHandle
{
    /// <include file="Documentation/Internal/BaseTransform.xml" path="doc/member[@name='BaseTransformClass.BaseTransformClass.BaseTransformClassOwnedHandle.#ctor']/*" />
    public BaseTransformClassOwnedHandle(nint ptr) : base(true)
    {
        // SetHandle stores the pointer without copying the memory behind it, and ReleaseHandle
        // will later free that pointer with GLib.
        SetHandle(ptr);
    }

    /// <include file="Documentation/Internal/BaseTransform.xml" path="doc/member[@name='BaseTransformClass.Create']/*" />
    public static BaseTransformClassOwnedHandle Create()
    {
        var len     = Marshal.SizeOf<BaseTransformClassData>();
        // Allocates through GLib so that the GLib Free in ReleaseHandle is the matching release.
        var handle  = GLib.Functions.Malloc((nuint) len);
        var structure = new BaseTransformClassData();
        // Writes a default struct into the new memory before the handle is handed out.
        Marshal.StructureToPtr(structure, handle, false);
        return new BaseTransformClassOwnedHandle(handle);
    }

    /// <inheritdoc/>
    protected sealed override bool ReleaseHandle()
    {
        // Frees memory from Create or from the pointer constructor, so any pointer passed in must
        // come from the GLib allocator.
        GLib.Functions.Free(handle);
        return true;
    }
}

/// <include file="Documentation/Internal/BaseTransform.xml" path="doc/member[@name='BaseTransformClass.BaseTransformClassArrayHandle']/*" />
public abstract class BaseTransformClassArrayHandle : SafeHandle
{
    /// <inheritdoc/>
    public sealed override bool IsInvalid => handle == nint.Zero;

    /// <inheritdoc/>
    protected BaseTransformClassArrayHandle(bool ownsHandle) : base(nint.Zero, ownsHandle)
    {
    }
}
