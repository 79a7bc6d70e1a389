// Stands in for the LZMA SDK's CoderPropID (namespace SevenZip), the property ids that the SDK's
// coder interfaces (kept in 001_EvvaRel/src/SevenZip/ICoder.cs) are set with. Nothing in the
// project implements or calls those interfaces, so no id is named and no coding work is done.
namespace SevenZip
{
	public enum CoderPropID
	{
	}
}
