// Stand-in for the guest client that ships with the app and talks to the SelteBex service: it
// reads the launcher's requests, one JSON object a line, and appends each to guest-client.log in
// its working directory. It exits on "close" or when its input ends.
const fs = require("fs");
const lines = require("readline").createInterface({ input: process.stdin });
lines.on("line", (line) => {
  let request; try { request = JSON.parse(line); } catch { return; }
  fs.appendFileSync("guest-client.log", request.action + (request.ticket ? " " + request.ticket : "") + "\n");
  if (request.action === "close") process.exit(0);
});
lines.on("close", () => process.exit(0));
