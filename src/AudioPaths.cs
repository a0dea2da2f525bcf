/// <summary>
/// Holds the string keys for sound effects as constants, each value spelled the same as its field
/// name. Because they are const, their values are copied into calling code at compile time, so a
/// changed value only reaches callers that are rebuilt, and a key must match its lookup exactly,
/// case included.
/// </summary>
public class AudioPaths
{
    public const string sanLianChuFaJiNeng = "sanLianChuFaJiNeng";
    public const string gongJianGongJi = "gongJianGongJi";
    public const string kuLouWangGongJi = "kuLouWangGongJi";
    public const string yingXiongShengJi = "yingXiongShengJi";
    public const string fuWangGongJi = "fuWangGongJi";
    public const string zhanDouKaiShi = "zhanDouKaiShi";
    public const string btn_ = "btn_";
    public const string fuHuo = "fuHuo";
    public const string yongShiGongJi = "yongShiGongJi";
    public const string ciKeGongJi = "ciKeGongJi";
    public const string yingXiongJieSuo = "yingXiongJieSuo";
    public const string diTuJieSuo = "diTuJieSuo";
    public const string diuGeChuiZi = "diuGeChuiZi";
    public const string huaDongDaoXiaYiGe = "huaDongDaoXiaYiGe";
    public const string jinRuXiaYiCeng = "jinRuXiaYiCeng";
    public const string rengGeFeiBiao = "rengGeFeiBiao";
    public const string guaiWuGongJi = "guaiWuGongJi";
    public const string zhuLeiSiWang = "zhuLeiSiWang";
    public const string zhiZhuLeiSiWang = "zhiZhuLeiSiWang";
    public const string langLeiSiWang = "langLeiSiWang";
    public const string chengJiuJiangLi = "chengJiuJiangLi";
}
