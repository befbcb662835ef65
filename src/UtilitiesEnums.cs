/// <summary>
/// Two enums: six point-of-interest kinds numbered 0 to 5 and fourteen goal kinds numbered 0 to 13,
/// both in declaration order.
/// </summary>
public enum ETypePointOfInterest{MiniGame ,Question,Devourer,BusStation, DevourerQuestion, savePoint}
public enum ETypeGoal{
    LightHouses,
    Devourers,
    Questions,
    Tutorial,
    ConductionMeters,
    TowerBloxBoxes,
    UrbanKeeperBuildings,
    TravelPoints,
    Personalization,
    Crafting,
    ConductionPlayedTimes,
    TowerBloxBoxesPlayedTimes,
    UrbanKeeperPlayedTimes,
    FirstTimeLighthouseTop,
}
