/*
 * Pool of DailyWinnersMenuLabel components that uses the generic pool unchanged.
 */
using UnityEngine;
using lemon;
using lemon.flat;

public class DailyWinnersMenuLabelPoolManager : InstancePoolManager<DailyWinnersMenuLabel> {

}
