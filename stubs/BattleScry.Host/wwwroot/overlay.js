// Stand-in for an overlay template of the host program: a placeholder that shows the latest state
// it was given as text, names the last hook called with its arguments, and shows or hides the page.
window.battleScry = {
    setText: (id, text) => { const element = document.getElementById(id); if (element) element.textContent = text; },
    initializeTemplate: state => {
        battleScry.setText("overlay-hook", "initializeTemplate");
        battleScry.setText("overlay-state", JSON.stringify(state, null, 2));
    },
    updateTemplate: state => battleScry.setText("overlay-state", JSON.stringify(state, null, 2)),
    invokeTemplate: (name, args) => battleScry.setText("overlay-hook", `${name}(${(args ?? []).map(a => JSON.stringify(a)).join(", ")})`),
    show: () => { const element = document.getElementById("overlay"); if (element) element.hidden = false; },
    hide: () => { const element = document.getElementById("overlay"); if (element) element.hidden = true; }
};
