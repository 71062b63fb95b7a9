using Cysharp.Threading.Tasks;

namespace FriendGraph
{
	/// <summary>
	/// 成功回调
	/// </summary>
	/// <param name="session">该次调用的 FriendGraphSession 对象</param>
	/// <param name="requestTime">发起该次调用的时间戳</param>
	public delegate void CompletedCallback(FriendGraphSession session, long requestTime);

	/// <summary>
	/// 成功回调
	/// </summary>
	/// <param name="session">该次调用的 FriendGraphSession 对象</param>
	/// <param name="requestTime">发起该次调用的时间戳</param>
	/// <param name="response">响应的业务对象</param>
	/// <typeparam name="T">业务对象的类型</typeparam>
	public delegate void CompletedCallback<T>(FriendGraphSession session, long requestTime, T response);


	/// <summary>
	/// 失败回调
	/// </summary>
	/// <param name="session">该次调用的 FriendGraphSession 对象</param>
	/// <param name="requestTime">发起该次调用的时间戳</param>
	/// <param name="errorResponse">错误响应的对象，包含了错误的含义</param>
	public delegate void FailedCallback(FriendGraphSession session, long requestTime, ErrorResponse errorResponse);
}
