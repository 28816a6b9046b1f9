/*
 * Defines account states and tiers, plus an account contract. Login and register report back
 * through a callback with an int code and a string message.
 */
using System;

public enum AccountState
{
	/// <summary>
	/// The not-logged-in state is -1, so zero is not the default resting state.
	/// </summary>
	未登录 = -1,
	登陆中 = 0,
	已登录 = 1,
	注册中 = 2
}

public enum AccountType
{
	试用版 = -1,
	免费版 = 0,
	个人版 = 1,
	专业版 = 2,
	教育版 = 3,
	企业版 = 4,
	LTS = 5
}

public interface IEvravelAccount
{
	string Email { get; set; }
	/// <summary>
	/// The password can only be set, never read back through this interface.
	/// </summary>
	string passwd { set; }
	void Login(Action<int, string> onloginResponse);
	/// <summary>
	/// These overloads take the credentials directly instead of using the properties.
	/// </summary>
	void Login(Action<int, string> onloginResponse, string email, string passwd);
	void Logout();
	void Register(Action<int, string> onregisterResponse);
	void Register(Action<int, string> onregisterResponse, string email, string passwd);
	string GetState();
	string GetType();
	AccountState GetAccountState();
	AccountType GetAccountType();
	string GetEmailAddr();
}
