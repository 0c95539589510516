namespace Dalravik.Framework.Service
{
    /// <summary>
    /// 代理类型标记接口[Wrapper 生成的代理类型实现此接口]
    /// </summary>
    public interface IProxy
    {
    }
}
