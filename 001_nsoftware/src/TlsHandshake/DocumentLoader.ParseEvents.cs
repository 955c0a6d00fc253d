/*
 * Forwards start-element and attribute events to parentReader, and turns the pending text span of
 * InputBuffer, from nameStart up to nameEnd2, into trace calls and DOM text. It also checks the
 * parser's final state and resolves prefixes through namespaceScope. Shared fields tie the methods
 * together: nameStart and nameEnd2 mark the pending span, and each step that emits text copies
 * markerPosition into discardCount. Prefix lookups either throw or hand the error to
 * ReadCharsAsync, depending on the strict or relaxed option.
 */
using System;
using Microsoft.Win32;
using System.Threading.Tasks;
namespace TlsHandshake {
internal partial class DocumentLoader : LicenseChecker {
    internal async System.Threading.Tasks.Task StartElementAsync(string prefix, string localName, string namespaceUri, bool isEmptyElement) {
        // The event goes out only when a parent reader is attached and initialized is set.
        // Otherwise it is dropped with no error.
        if (parentReader != null && initialized) await parentReader.OnStartElementAsync(prefix, localName, namespaceUri, isEmptyElement, GetCancellationToken()).ConfigureAwait(false);
    }
    internal async System.Threading.Tasks.Task AttributeAsync(string localName, string value) {
        if (parentReader != null && initialized) await parentReader.OnAttributeAsync(localName, value, GetCancellationToken()).ConfigureAwait(false);
    }
    internal async System.Threading.Tasks.Task FinishDocumentAsync(bool isFragment) {
        // markerPosition is captured before the flush because text-emitting steps copy it into
        // discardCount.
        markerPosition = position;
        // An empty pending span gets its end moved to the current position, but only at depth 8, 0
        // or ScriptTagLength.
        if (nameStart >= nameEnd2) {
            if (depth == 8 || depth == 0 || depth == ScriptTagLength) {
                nameEnd2 = position;
            }
        }
        await FlushPendingAsync(2).ConfigureAwait(false);
        // element(s) not closed
        if (buildTree && Elements.Count > 0) {
            throw new MailException(ErrorNamespaceMissing, "Document contains unbalanced elements.");
        }
        if (buildDom && isFragment && CurrentNode == null) {
            throw new MailException(DomUnavailableErrorCode, "DOM tree unavailable: no XML markup was found in input text.");
        }
        // Only depth 0 or 8 counts as a valid end state, so any other depth throws.
        if (depth != 0 && depth != 8) {
            throw new MailException(ErrorAttributeMissing, "Invalid end state for parser.");
        }
        if (buildTree) {
            // When a tree is built, input that never set inElement is rejected.
            if (!inElement) {
                throw new MailException(ErrorAttributeMissing, "no XML markup was found in input text.");
            }
        }
        inElement = false;
    }
    internal async System.Threading.Tasks.Task ProcessTextAsync(string text) {
        // Empty text is ignored, with no trace call and no DOM append.
        if (text.Length <= 0) return;
        await TraceDeclarationAsync(text).ConfigureAwait(false);
        if (buildDom && CurrentNode != null) CurrentNode.AppendText(text);
        // After emitting, the pending span is collapsed so the same characters are not emitted
        // twice.
        discardCount = markerPosition;
        nameStart = nameEnd2;
    }
    internal async System.Threading.Tasks.Task ParseContentAsync(int resumePoint) {
        // For an empty span, nameStart moves to position unless markup is honoured and depth is 8.
        if (nameStart >= nameEnd2) {
            if (ignoreMarkup || depth != 8) nameStart = position;
            return;
        }
        string text;
        int splitIndex;
        // resumePoint 0 sends the span to the declaration trace and the DOM, 1 only to
        // TraceTextAsync, 2 splits it, and 3 splits it but keeps the tail. Other values only
        // collapse the span.
        switch (resumePoint) {
        case 0:
            text = GetNameText();
            await TraceDeclarationAsync(text).ConfigureAwait(false);
            if (buildDom && CurrentNode != null) CurrentNode.AppendText(text);
            break;
        case 1:
            await TraceTextAsync(GetNameText()).ConfigureAwait(false);
            break;
        case 2:
            splitIndex = nameEnd2;
            // splitIndex walks back over trailing characters whose charTable entry has bit 1 set.
            // For example, nameStart 10 and nameEnd2 15 with the last two characters flagged gives
            // splitIndex 13.
            if (!ignoreMarkup) {
                while (splitIndex > nameStart && (charTable[(int)InputBuffer[splitIndex - 1]] & 1) != 0) splitIndex--;
            }
            if (splitIndex > nameStart) {
                text = InputBuffer.ToString(nameStart, splitIndex - nameStart);
                await TraceDeclarationAsync(text).ConfigureAwait(false);
                if (buildDom && CurrentNode != null) CurrentNode.AppendText(text);
            }
            // The flagged tail goes only to TraceTextAsync and never into the DOM.
            if (splitIndex < nameEnd2) {
                await TraceTextAsync(InputBuffer.ToString(splitIndex, nameEnd2 - splitIndex)).ConfigureAwait(false);
            }
            break;
        case 3:
            // Unlike case 2, this trim runs even when markup is ignored.
            splitIndex = nameEnd2;
            while (splitIndex > nameStart && (charTable[(int)InputBuffer[splitIndex - 1]] & 1) != 0) splitIndex--;
            if (splitIndex > nameStart) {
                text = InputBuffer.ToString(nameStart, splitIndex - nameStart);
                await TraceDeclarationAsync(text).ConfigureAwait(false);
                discardCount = markerPosition;
                if (buildDom && CurrentNode != null) CurrentNode.AppendText(text);
            }
            // The tail stays pending: nameStart becomes 13 in the example, and the early return
            // skips the final collapse.
            nameStart = splitIndex;
            return;
        default:
            break;
        }
        discardCount = markerPosition;
        nameStart = nameEnd2;
    }
    internal async System.Threading.Tasks.Task<string> ResolveAttributeNamespaceAsync(string prefix) {
        // A null or empty prefix maps to "" without a scope lookup.
        if (prefix == null || prefix.Length == 0) return "";
        XmlNamespace ns = namespaceScope.Lookup(prefix);
        if (ns == null) {
            string message = "Unknown attribute prefix (can't find namespace).";
            // In strict mode the error goes to ReadCharsAsync and "" is returned; otherwise it
            // throws.
            if (IsOptionStrict()) await ReadCharsAsync(AttributePrefixErrorCode, message, GetCancellationToken()).ConfigureAwait(false);
            else throw new MailException(AttributePrefixErrorCode, message);
            return "";
        }
        return ns.GetUri();
    }
    internal async System.Threading.Tasks.Task<string> ResolveElementNamespaceAsync(string prefix) {
        // An empty prefix is not short-circuited here but goes through namespaceScope.Lookup.
        XmlNamespace ns = namespaceScope.Lookup(prefix);
        if (ns == null) {
            string message = "Unknown element prefix (can't find namespace).";
            // Here the relaxed option, not the strict one, picks reporting over throwing.
            if (IsOptionRelaxed()) await ReadCharsAsync(ErrorInvalidIndex, message, GetCancellationToken()).ConfigureAwait(false);
            else throw new MailException(ErrorInvalidIndex, message);
            return "";
        }
        return ns.GetUri();
    }
    }
}
