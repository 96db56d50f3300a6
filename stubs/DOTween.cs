// Stands in for DOTween (Demigiant): the scripts import DG.Tweening but call none of its members.
namespace DG.Tweening { }
