// Stand-in for PInvoke.Windows.Core's NTSTATUS (that package is not served here): the struct, its Code enum,
// and the comparisons and casts that Gdi32Api.cs uses.
namespace PInvoke;

public struct NTSTATUS
{
    public NTSTATUS(int value) => Value = value;

    public int Value { get; }

    public enum Code : uint
    {
        STATUS_SUCCESS = 0x00000000,
    }

    public static implicit operator NTSTATUS(Code code) => new((int)code);

    public static explicit operator int(NTSTATUS status) => status.Value;

    public static explicit operator uint(NTSTATUS status) => unchecked((uint)status.Value);

    public static bool operator ==(NTSTATUS left, NTSTATUS right) => left.Value == right.Value;

    public static bool operator !=(NTSTATUS left, NTSTATUS right) => left.Value != right.Value;

    public override bool Equals(object obj) => obj is NTSTATUS other && Value == other.Value;

    public override int GetHashCode() => Value;
}
