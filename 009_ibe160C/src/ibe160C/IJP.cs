/*
 * Checks a relation rule over an ordered list of subject element names within one container. The
 * rule type is 2 unless A sets another, and it picks which check U runs. Every check asks the
 * container through kz whether each subject is present. On failure a check sends one error to the
 * handler, with a code and message of its own. Types 5, 6 and 7 treat the first subject as a
 * trigger and do nothing when it is absent. F writes the rule back out as a relVal XML element.
 */
using System;

namespace ibe160C {

/// <summary>
/// defines one of the data element constructs introduced by the types EDI_REL_VAL,
/// EDI_REL_VAL_COND, EDI_REL_VAL_LIST_COND
/// </summary>
internal sealed class IJP : uK
{
public IJP() {
    // The default type selects the paired check in U.
    ruleType = 2;
}

int ruleType;

public int b() {
    return ruleType;
}

public void A(int type) {
    ruleType = type;
}

EngineArrayList subjects = new EngineArrayList();

public string U() {
    // The first subject is the trigger for the conditional, list-conditional and first-then-none
    // checks.
    return (string) subjects.T(0);
}

/// <summary>
/// Subjects for which Iul.w returns true are dropped, so they never take part in a check or in the
/// serialized list.
/// </summary>
public void w(String subject) {
    if (!Iul.w(subject)) {
        subjects.Add((Object) subject);
    }
}

public void U(Ivh container, int index, String tag, int position, Ivw handler) {
    // Without a handler there is nowhere to report, so no check runs; rule types outside 1 to 7
    // also run nothing.
    if (handler == null) return;
    switch (ruleType) {

    case 2:
            CheckPaired(container, index, tag, position, handler);
            break;
        case 3:
            CheckRequired(container, index, tag, position, handler);
            break;
        case 1:
            CheckExclusion(container, index, tag, position, handler);
            break;
        case 5:
            CheckConditional(container, index, tag, position, handler);
            break;
        case 6:
            this.CheckListConditional(container, index, tag, position, handler);
            break;
        case 4:
            this.CheckOneOrNone(container, index, tag, position, handler);
            break;
        case 7:
            CheckFirstThenNone(container, index, tag, position, handler);
            break;
    }
}

public XmlElementNode F() {
    EngineArrayList attributes = new EngineArrayList();
    attributes.Add((Object) XmlNodeFactory.P("valType", b()));
    String list = "";
    int index = 0;
    // Subjects are joined with commas and no spaces, e.g. A and B give "A,B".
    for(index = 0; index < subjects.j(); index++){
        list = list + subjects.T(index);
        if (index < subjects.j() - 1) {
            list = list + ",";
        }
    }
    attributes.Add((Object) XmlNodeFactory.r("subjects", list));

    // Create XML object
    return XmlNodeFactory.K("relVal", attributes, "");
}

private void CheckOneOrNone(Ivh container, int index, String tag, int position, Ivw handler) {
    EngineArrayList present = new EngineArrayList();
    int i = 0;
    for(i = 0; i < subjects.j(); i++){
        String subject = (String) subjects.T(i);
        if (IsPresent(container, subject)) {
            present.Add((Object) subject);
        }
    }
    // More than one present subject fails the rule, and the message lists only the present ones:
    // with A and C present out of A, B, C it names "A, C".
    if (present.j() > 1) {
        String message = "One or None validation failed. Only one of the elements can be present or none should be present, but the following elements are present: ";
        for(i = 0; i < present.j(); i++){
            if (i > 0) {
                message = message + ", ";
            }
            message = message + (String) present.T(i);
        }
        handler.s(46, message, index, tag, "000", "8", "I12", position);
    }
}

private void CheckFirstThenNone(Ivh container, int index, String tag, int position, Ivw handler) {
    bool firstPresent = IsPresent(container, U());
    if (!firstPresent) return;
    String present = "";
    // Starts at 1 because subject 0 is the trigger checked above.
    for(int i = 1; i < subjects.j(); i++){
        String subject = (String) subjects.T(i);
        if (IsPresent(container, subject)) {
            if (present.Length > 0) {
                present = present + ", ";
            }
            present = present + subject;
        }
    }
    if (present.Length > 0) {
        String message = "First, then None validation failed. Since element " + U() + " is present, none of these elements can be present: " + present;
        handler.s(45, message, index, tag, "000", "8", "I12", position);
    }
}

private void CheckPaired(Ivh container, int index, String tag, int position, Ivw handler) {
    bool allPresent = true;
    bool anyPresent = false;
    String missing = "";
    for(int i = 0; i < subjects.j(); i++){
        String subject = (String) subjects.T(i);
        if (IsPresent(container, subject)) {
            anyPresent = true;
        }
        else {
            allPresent = false;
            missing = missing + subject;
            if (i < subjects.j() - 1) {
                missing = missing + ", ";
            }
        }
    }
    // Only a partial set fails; all absent or all present passes.
    if (anyPresent && !allPresent) {
        String message = "Paired rule validation failed. The following elements are missing from this container: " + missing;
        handler.s(40, message, index, tag, "000", "8", "1", position);
    }
}

private void CheckRequired(Ivh container, int index, String tag, int position, Ivw handler) {
    bool found = false;
    String list = "";
    int i = 0;
    for(i = 0; i < subjects.j(); i++){
        String subject = (String) subjects.T(i);
        list = list + subject;
        if (i < subjects.j() - 1) {
            list = list + ", ";
        }
        if (IsPresent(container, subject)) {
            found = true;
            // The first present subject satisfies the rule, so the scan stops; on failure the loop
            // has run to the end and list names every subject, e.g. "A, B, C".
            break;
        }
    }
    if (!found) {
        String message = "Required rule validation failed. At least one of the following elements must be present in this container: " + list;
        handler.s(41, message, index, tag, "000", "8", "I9", position);
    }
}

private void CheckExclusion(Ivh container, int index, String tag, int position, Ivw handler) {
    bool found = false;
    bool foundMore = false;
    String list = "";
    for(int i = 0; i < subjects.j(); i++){
        String subject = (String) subjects.T(i);
        list = list + subject;
        if (i < subjects.j() - 1) {
            list = list + ", ";
        }
        if (IsPresent(container, subject)) {
            // The second present subject decides the failure, so the scan stops there and list
            // holds only the subjects seen up to that point.
            if (found) {
                foundMore = true;
                break;
            }
            found = true;
        }
    }
    if (foundMore) {
        String message = "Exclusion rule validation failed. Only one of the of the following elements can be present in this container: " + list;
        handler.s(42, message, index, tag, "000", "8", "I12", position);
    }
}

private void CheckConditional(Ivh container, int index, String tag, int position, Ivw handler) {
    bool firstPresent = IsPresent(container, U());
    if (!firstPresent) return;
    String missing = "";
    // Once the first subject is present, every later one must be too; each absent one is added to
    // missing.
    for(int i = 1; i < subjects.j(); i++){
        String subject = (String) subjects.T(i);
        if (!IsPresent(container, subject)) {
            missing = missing + subject;
            if (i < subjects.j() - 1) {
                missing = missing + ", ";
            }
        }
    }
    if (missing.Length > 0) {
        String message = "Conditional rule validation failed. " + U();
        message = message + " is present, but the following elements are missing from this container: " + missing;
        handler.s(43, message, index, tag, "000", "8", "I12", position);
    }
}

private void CheckListConditional(Ivh container, int index, String tag, int position, Ivw handler) {
    bool firstPresent = IsPresent(container, U());
    if (!firstPresent) return;
    int presentCount = 0;
    String missing = "";
    for(int i = 1; i < subjects.j(); i++){
        String subject = (String) subjects.T(i);
        if (IsPresent(container, subject)) {
            presentCount++;
        }
        else {
            missing = missing + subject;
            if (i < subjects.j() - 1) {
                missing = missing + ", ";
            }
        }
    }
    // One present later subject is enough here: with A present and B, C absent the rule fails, but
    // with B present it passes.
    if (presentCount < 1) {
        String message = "List Conditional rule validation failed. " + U();
        message = message + " is present, but none of the following elements could be found in this container: " + missing;
        handler.s(44, message, index, tag, "000", "8", "I12", position);
    }
}

private bool IsPresent(Ivh container, String subject) {
    // Presence is decided entirely by the container's kz for the subject name.
    return container.kz(subject);
}
}
}
