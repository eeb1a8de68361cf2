/*
 * Reuses the hub test state unchanged under its own type name.
 */
using UnityEngine;

public class StateGameTest : StateHubTest {}
