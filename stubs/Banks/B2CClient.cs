// Stand-in for B2CCLIENTCOMCTRLLib, the COM interop assembly of the Bank of Communications
// (交通银行) B2C merchant client control (called by WebPay/BOCC.cs); a payment provider's library,
// not rebuilt. Declared as an imported type library would be, with only the members BOCC.cs
// calls, so that the code builds. There is no COM on these machines: Mono cannot create
// B2CClientCOMClass, so the signing paths cannot run here. The repository names no
// verification call; Verify_detachsign (0 = the signature verifies) is this project's name for
// the one BOCC.DealWithReturn needs.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace B2CCLIENTCOMCTRLLib
{
    [ComImport, Guid("883e1716-3b0d-41bb-a8e8-3d33372107d1"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IB2CClientCOM
    {
        [DispId(1)] int Initialize(string xmlPath);
        [DispId(2)] string GetMerchantID();
        [DispId(3)] string Sign_detachsign(string plain);
        [DispId(4)] string GetOrderReqURL();
        [DispId(5)] int Verify_detachsign(string plain, string signMsg);
    }

    [ComImport, Guid("883e1716-3b0d-41bb-a8e8-3d33372107d1"), CoClass(typeof(B2CClientCOMClass))]
    public interface B2CClientCOM : IB2CClientCOM
    {
    }

    [ComImport, Guid("989bbfa6-bbf7-4059-bf2e-2d70cfd60ff9"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class B2CClientCOMClass : IB2CClientCOM, B2CClientCOM
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(1)]
        public virtual extern int Initialize(string xmlPath);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(2)]
        public virtual extern string GetMerchantID();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(3)]
        public virtual extern string Sign_detachsign(string plain);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(4)]
        public virtual extern string GetOrderReqURL();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(5)]
        public virtual extern int Verify_detachsign(string plain, string signMsg);
    }
}
