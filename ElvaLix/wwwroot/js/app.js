/*
 * ElvaLix host page script: the functions the Razor components call through IJSRuntime
 * (JS.InvokeVoidAsync("name", ...)). Blazor looks each name up on window, so every one of them is
 * a window property. None of them throws: a failing call would surface in C# as a JSException
 * inside handlers that are often async void.
 */
(function () {
    'use strict';

    function each(list, fn) { Array.prototype.forEach.call(list, fn); }

    // ---- Toasts ---------------------------------------------------------------------------------

    /** addToast(title, message, type): type is "success", "warning" or "danger" (as the callers pass). */
    window.addToast = function (title, message, type) {
        try {
            var box = document.getElementById('toast-container');
            if (!box) {
                box = document.createElement('div');
                box.id = 'toast-container';
                box.setAttribute('aria-live', 'polite');
                document.body.appendChild(box);
            }
            var toast = document.createElement('div');
            toast.className = 'toast show toast-' + (type || 'info');
            toast.setAttribute('role', 'alert');
            var head = document.createElement('div');
            head.className = 'toast-header';
            var strong = document.createElement('strong');
            strong.textContent = title == null ? '' : String(title);
            var close = document.createElement('button');
            close.type = 'button';
            close.className = 'toast-close';
            close.setAttribute('aria-label', 'Close');
            close.textContent = '\u00d7';
            head.appendChild(strong);
            head.appendChild(close);
            var body = document.createElement('div');
            body.className = 'toast-body';
            body.textContent = message == null ? '' : String(message);
            toast.appendChild(head);
            toast.appendChild(body);
            box.appendChild(toast);
            while (box.children.length > 5) box.removeChild(box.firstChild);
            var remove = function () { if (toast.parentNode) toast.parentNode.removeChild(toast); };
            close.addEventListener('click', remove);
            setTimeout(remove, 5000);
        } catch (e) { console.error('addToast', e); }
    };

    // ---- Context menus --------------------------------------------------------------------------
    // Every menu is a <ul class="contextmenu-ul" id="..."> rendered next to the element it belongs
    // to; the C# passes that id with the mouse event's ClientX/ClientY. Ids are built from tag text,
    // so they may hold spaces or repeat (a page list and a modal can both hold "tagsmenu-x"): they
    // are matched by comparing .id, never through a CSS selector.

    function menusById(id) {
        return Array.prototype.filter.call(document.querySelectorAll('.contextmenu-ul'),
            function (m) { return m.id === String(id); });
    }

    function hideAllMenus() {
        each(document.querySelectorAll('.contextmenu-ul.show'), function (m) {
            m.classList.remove('show', 'open-left', 'in-modal');
        });
    }

    function placeMenu(menu, x, y, inModal) {
        hideAllMenus();
        menu.classList.add('show');
        if (inModal) menu.classList.add('in-modal');
        menu.style.left = '0px';
        menu.style.top = '0px';
        var vw = document.documentElement.clientWidth || window.innerWidth;
        var vh = document.documentElement.clientHeight || window.innerHeight;
        var w = menu.offsetWidth, h = menu.offsetHeight;
        x = Number(x) || 0;
        y = Number(y) || 0;
        var left = Math.max(0, Math.min(x, vw - w - 4));
        var top = (y + h > vh) ? Math.max(0, y - h) : y;
        menu.style.left = left + 'px';
        menu.style.top = top + 'px';
        // Not enough room on the right for the "add to group" submenu: open it to the left.
        if (left + w + 220 > vw) menu.classList.add('open-left');
    }

    /** showContextMenu(id, clientX, clientY): a menu on the page (one outside a modal wins). */
    window.showContextMenu = function (id, x, y) {
        try {
            var list = menusById(id);
            var menu = list.filter(function (m) { return !m.closest('.modal'); })[0] || list[0];
            if (menu) placeMenu(menu, x, y, false);
        } catch (e) { console.error('showContextMenu', e); }
    };

    /** showModalContextMenu(id, clientX, clientY): a menu inside the open (topmost) modal. */
    window.showModalContextMenu = function (id, x, y) {
        try {
            var list = menusById(id);
            var menu = list.filter(function (m) { return m.closest('.modal'); }).pop() || list[0];
            if (menu) placeMenu(menu, x, y, true);
        } catch (e) { console.error('showModalContextMenu', e); }
    };

    /** closeThisContextMenu(id): hides that menu (and any other one still open). */
    window.closeThisContextMenu = function (id) {
        try {
            each(menusById(id), function (m) { m.classList.remove('show', 'open-left', 'in-modal'); });
            hideAllMenus();
        } catch (e) { console.error('closeThisContextMenu', e); }
    };

    // A click elsewhere closes an open menu. A click inside a menu is left to its own handler
    // (which calls closeThisContextMenu), except on a link.
    document.addEventListener('click', function (e) {
        var t = e.target instanceof Element ? e.target : null;
        var inMenu = t && t.closest('.contextmenu-ul');
        if (!inMenu || t.closest('a[href]')) hideAllMenus();
    }, true);

    // The app draws its own menus on right-click; the browser's menu stays for text fields only.
    document.addEventListener('contextmenu', function (e) {
        var t = e.target instanceof Element ? e.target : null;
        if (t && t.closest('input, textarea, select, [contenteditable="true"]')) return;
        e.preventDefault();
    });

    // ---- Links ----------------------------------------------------------------------------------
    // The desktop WebView opens links to other sites outside the app; in a browser they would
    // replace the app's page, so they open in a new tab. href="#" (sidebar items, which navigate
    // through their onclick) does not touch the address.
    document.addEventListener('click', function (e) {
        if (e.button !== 0 || e.ctrlKey || e.metaKey || e.shiftKey || e.altKey) return;
        var a = e.target instanceof Element ? e.target.closest('a[href]') : null;
        if (!a) return;
        if (a.getAttribute('href') === '#') { e.preventDefault(); return; }
        if (/^https?:$/.test(a.protocol) && a.origin !== window.location.origin) {
            e.preventDefault();
            window.openUrl(a.href);
        }
    }, true);

    /** openUrl(url): opens the URL in a new tab (Upload page, "see video"). */
    window.openUrl = function (url) {
        try {
            if (!url) return;
            window.open(String(url), '_blank');
        } catch (e) { console.error('openUrl', e); }
    };

    // ---- Clipboard ------------------------------------------------------------------------------

    function copyWithTextarea(text) {
        var active = document.activeElement;
        var ta = document.createElement('textarea');
        ta.value = text;
        ta.setAttribute('readonly', '');
        ta.style.position = 'fixed';
        ta.style.top = '-1000px';
        ta.style.opacity = '0';
        document.body.appendChild(ta);
        ta.select();
        try { document.execCommand('copy'); } catch (e) { console.error('copyToClipboard', e); }
        document.body.removeChild(ta);
        if (active && typeof active.focus === 'function') active.focus();
    }

    /** copyToClipboard(text): navigator.clipboard, or a hidden textarea where that is refused. */
    window.copyToClipboard = function (text) {
        text = text == null ? '' : String(text);
        try {
            if (navigator.clipboard && window.isSecureContext) {
                return navigator.clipboard.writeText(text).catch(function () { copyWithTextarea(text); });
            }
            copyWithTextarea(text);
        } catch (e) { console.error('copyToClipboard', e); }
    };

    // ---- Sidebar --------------------------------------------------------------------------------

    /** toggleSidebar(): the header's list button collapses the sidebar to its icons, or expands it. */
    window.toggleSidebar = function () {
        var s = document.querySelector('.sidebar-con');
        if (s) s.classList.toggle('collapsed');
    };

    // ---- Optimize panel -------------------------------------------------------------------------
    // The Optimize component (#optimize-area) sits at the right of the layout; class "show" opens it.

    var optimizeChosen = false; // set once the user or the app has opened/closed the panel

    function setOptimizeOpen(open) {
        var panel = document.getElementById('optimize-area');
        if (panel) panel.classList.toggle('show', !!open);
    }

    function optimizeIsOpen() {
        var panel = document.getElementById('optimize-area');
        return !!(panel && panel.classList.contains('show'));
    }

    /** openOptimize(): the sidebar's and Home's "Toggle the Optimize panel" entries. */
    window.openOptimize = function () {
        optimizeChosen = true;
        setOptimizeOpen(!optimizeIsOpen());
    };

    /** showOptimize(): a title, description, tag or hashtags were sent to the panel: open it. */
    window.showOptimize = function () {
        optimizeChosen = true;
        setOptimizeOpen(true);
    };

    /**
     * showHomeOptimize(): Home calls this after every render. Home shows the panel until the user
     * (or showOptimize) has decided otherwise; later calls leave the chosen state alone, so the
     * toggle on Home keeps working across its re-renders.
     */
    window.showHomeOptimize = function () {
        if (!optimizeChosen) setOptimizeOpen(true);
    };

    // ---- Favourite videos / channels: tags and hashtags column ----------------------------------

    /**
     * ShowKeyword(): reveals the right column (#fav-vid-right, "col-lg-3 d-none") and narrows the
     * video list (#fav-vid-left) from full width to nine columns. When the column empties again
     * (Back, or the video was deleted) the stylesheet hides it and gives the list its width back.
     */
    window.ShowKeyword = function () {
        var right = document.getElementById('fav-vid-right');
        var left = document.getElementById('fav-vid-left');
        if (right) right.classList.remove('d-none');
        if (left) {
            left.classList.remove('col-lg-12');
            left.classList.add('col-lg-9');
        }
    };

    // ---- Home: search statistics chart ----------------------------------------------------------

    var chart = { data: null, canvas: null, observer: null };

    function niceStep(max) {
        var raw = max / 5, pow = Math.pow(10, Math.floor(Math.log10(raw)));
        var n = raw / pow;
        return (n <= 1 ? 1 : n <= 2 ? 2 : n <= 5 ? 5 : 10) * pow;
    }

    function drawChart() {
        var canvas = chart.canvas, d = chart.data;
        if (!canvas || !d || !canvas.isConnected) return;
        var cs = window.getComputedStyle(canvas);
        var w = canvas.clientWidth - parseFloat(cs.paddingLeft) - parseFloat(cs.paddingRight);
        var h = canvas.clientHeight - parseFloat(cs.paddingTop) - parseFloat(cs.paddingBottom);
        if (w <= 0 || h <= 0) return;
        var dpr = window.devicePixelRatio || 1;
        canvas.width = Math.round(w * dpr);
        canvas.height = Math.round(h * dpr);
        var ctx = canvas.getContext('2d');
        ctx.setTransform(dpr, 0, 0, dpr, 0, 0);
        ctx.clearRect(0, 0, w, h);

        var labels = d.labels, colors = d.colors, values = d.values, n = Math.max(labels.length, values.length);
        var max = Math.max.apply(null, values.concat([0]));
        var step = max < 5 ? 1 : niceStep(max);
        var top = max < 5 ? 5 : Math.ceil(max / step) * step;
        var fg = cs.color || '#ddd';
        var font = '12px ' + (cs.fontFamily || 'sans-serif');
        ctx.font = font;
        var padL = Math.ceil(ctx.measureText(String(top)).width) + 12, padR = 8, padT = 18, padB = 26;
        var pw = w - padL - padR, ph = h - padT - padB;
        if (pw <= 0 || ph <= 0) return;

        // Grid and y-axis labels
        ctx.strokeStyle = 'rgba(128,128,128,0.35)';
        ctx.fillStyle = fg;
        ctx.lineWidth = 1;
        ctx.textAlign = 'right';
        ctx.textBaseline = 'middle';
        for (var v = 0; v <= top + 1e-9; v += step) {
            var gy = Math.round(padT + ph - (v / top) * ph) + 0.5;
            ctx.beginPath();
            ctx.moveTo(padL, gy);
            ctx.lineTo(padL + pw, gy);
            ctx.stroke();
            ctx.fillText(String(Math.round(v * 100) / 100), padL - 6, gy);
        }

        // Bars, values above them, labels below
        var slot = pw / Math.max(n, 1), bw = Math.min(80, slot * 0.6);
        for (var i = 0; i < n; i++) {
            var val = Number(values[i]) || 0;
            var bh = (val / top) * ph;
            var bx = padL + slot * i + (slot - bw) / 2, by = padT + ph - bh;
            ctx.fillStyle = colors[i] || 'gray';
            ctx.fillRect(bx, by, bw, bh);
            ctx.fillStyle = fg;
            ctx.textAlign = 'center';
            ctx.textBaseline = 'bottom';
            ctx.fillText(String(val), bx + bw / 2, by - 3);
            ctx.textBaseline = 'top';
            ctx.fillText(labels[i] == null ? '' : String(labels[i]), bx + bw / 2, padT + ph + 6);
        }
        ctx.strokeStyle = fg;
        ctx.beginPath();
        ctx.moveTo(padL + 0.5, padT);
        ctx.lineTo(padL + 0.5, padT + ph + 0.5);
        ctx.lineTo(padL + pw, padT + ph + 0.5);
        ctx.stroke();
    }

    /**
     * createChart(xValue, barColor, yValue): Home's search statistics, a bar per entry of the three
     * parallel arrays (["Keywords","Tags","Hashtags"], ["green","orange","gray"], [counts]),
     * drawn on <canvas id="myChart"> and redrawn when the canvas changes size.
     */
    window.createChart = function (xValue, barColor, yValue) {
        try {
            var canvas = document.getElementById('myChart');
            if (!canvas || !canvas.getContext) return;
            chart.data = {
                labels: Array.isArray(xValue) ? xValue : [],
                colors: Array.isArray(barColor) ? barColor : [],
                values: (Array.isArray(yValue) ? yValue : []).map(function (v) { return Number(v) || 0; })
            };
            if (chart.canvas !== canvas) {
                if (chart.observer && chart.canvas) chart.observer.unobserve(chart.canvas);
                chart.canvas = canvas;
                if (window.ResizeObserver) {
                    if (!chart.observer) chart.observer = new ResizeObserver(function () { drawChart(); });
                    chart.observer.observe(canvas);
                }
            }
            drawChart();
        } catch (e) { console.error('createChart', e); }
    };

    // ---- Blazor error bar -----------------------------------------------------------------------

    // "Reload" reloads the page (the host reconnects it); the cross hides the bar.
    document.addEventListener('click', function (e) {
        var t = e.target instanceof Element ? e.target : null;
        if (t && t.closest('#blazor-error-ui .reload')) {
            e.preventDefault();
            window.location.reload();
        } else if (t && t.closest('#blazor-error-ui .dismiss')) {
            document.getElementById('blazor-error-ui').style.display = 'none';
        }
    }, true);
})();
