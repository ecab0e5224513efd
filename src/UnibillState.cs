/*
 * Outcome levels: success, success with errors, or a critical error.
 */
using UnityEngine;

public enum UnibillState {
    SUCCESS,
    SUCCESS_WITH_ERRORS,
    CRITICAL_ERROR
}
