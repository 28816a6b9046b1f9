/// <summary>
/// 登录用户的信息：属性名与登录服务返回的用户节点同名（EwbLogin 按名字反射填充）
/// </summary>
public class EvravelUser
{
    public long ID { get; set; }
    public string Email { get; set; }
    /// <summary>
    /// 显示的昵称
    /// </summary>
    public string userName { get; set; }
    /// <summary>
    /// 用户主页名
    /// </summary>
    public string uName { get; set; }
    /// <summary>
    /// 头像地址
    /// </summary>
    public string uimage { get; set; }
    /// <summary>
    /// 购买的版本（AccountType 的名字，如 "免费版"）
    /// </summary>
    public string Plan { get; set; }
    public string Token { get; set; }

    /// <summary>
    /// 访问令牌（购买页面等需要）
    /// </summary>
    public string AccessToken()
    {
        return Token;
    }
}
