// Stand-in for the Anti-Cheat plug-in: HiFriendManager imports this namespace and uses no type of it.
namespace CodeStage.AntiCheat.ObscuredTypes {
}
