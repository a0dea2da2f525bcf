// UIGameMainBg imports this namespace; none of its types is used yet.
namespace JalleLix.Tools
{
}
