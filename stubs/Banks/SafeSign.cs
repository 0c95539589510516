// Stand-in for SAFESIGNLib, the COM interop assembly of SPDB's (浦发银行) signing component
// (called by WebPay/SPDB.cs); a payment provider's library, not rebuilt. Declared as an imported
// type library would be, with only the members SPDB.cs calls, so that the code builds. There is
// no COM on these machines: Mono cannot create SIGNClass, so the signing paths cannot run here.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SAFESIGNLib
{
    [ComImport, Guid("baca919b-c419-403d-b7d0-3b28e17d73fc"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISIGN
    {
        [DispId(1)] string SignEx(string keyId, string plain);
        /// <summary>"A:0001" when the signature verifies; "E:…" codes otherwise.</summary>
        [DispId(2)] string VerifyEx(string keyId, string plain, string signature);
    }

    [ComImport, Guid("baca919b-c419-403d-b7d0-3b28e17d73fc"), CoClass(typeof(SIGNClass))]
    public interface SIGN : ISIGN
    {
    }

    [ComImport, Guid("275355dd-1921-48e0-adaf-035b69a73a7d"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class SIGNClass : ISIGN, SIGN
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1)]
        public virtual extern string SignEx(string keyId, string plain);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(2)]
        public virtual extern string VerifyEx(string keyId, string plain, string signature);
    }
}
