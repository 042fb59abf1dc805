// Translates a web view's page as PortalLocale.Attach does a window: every text node whose trimmed
// text is a catalog key gets the translation for window.portalNativeLanguage (Korean, or an empty
// translation, leaves it), once now and again whenever the page adds or changes text.
(function () {
  var column = ["ko", "zh-CN", "vi", "en"].indexOf(window.portalNativeLanguage) - 1, data = window.PortalLocaleData || {};
  if (column < 0) return;
  function translate(node) {
    if (node.nodeType === 3) { var key = node.nodeValue.trim(), values = data[key]; if (values && values[column]) node.nodeValue = node.nodeValue.replace(key, values[column]); return; }
    for (var child = node.firstChild; child; child = child.nextSibling) translate(child);
  }
  function start() {
    translate(document.body);
    new MutationObserver(function (changes) { changes.forEach(function (change) { if (change.type === "characterData") translate(change.target); else change.addedNodes.forEach(translate); }); })
      .observe(document.body, { childList: true, characterData: true, subtree: true });
  }
  if (document.body) start(); else document.addEventListener("DOMContentLoaded", start);
})();
